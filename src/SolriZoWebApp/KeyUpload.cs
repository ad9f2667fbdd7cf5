using System.Web.Configuration;

namespace SolriZoWebApp
{
    /// <summary>
    /// Uploaded key resources, served under a base URL that the keyUploadResourceURL app setting names.
    /// </summary>
    public class KeyUpload
    {
        public string GetResourceURL()
        {
            return WebConfigurationManager.AppSettings["keyUploadResourceURL"];
        }
    }
}
