using SolriZoWebApp;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;

namespace BrinoTra.Models
{
    /// <summary>
    /// A list of keys with an XML root and namespace; the contents of each key are changed in place
    /// before it goes out.
    /// </summary>
    [XmlRoot("keys", Namespace = "http://keyregistry.example/ns#")]
    public class keys : List<key>
    {
        public keys() : base() { }
        public keys(List<key> someKeys) : base(someKeys) { }

        public void AdjustReturnValues()
        {
            // Remove the contact information on anything that was private
            foreach (key k in this.Where(k => (k.AllowEmailContact != true && k.contactemail != null)))
            {
                // Any value other than true, including null, removes the address.
                k.contactemail = null;
            }

            
            // Adjust the URLs for local keys, if necessary (i.e. from uploads)
            KeyUpload upload = new KeyUpload();
            // Fetched once, outside the loop; a key with a LocalResourcePath loses its url, which
            // is rebuilt as this base plus the path.
            string resourceURL = upload.GetResourceURL();

            foreach (key k in this.Where(k => k.LocalResourcePath != null))
            {
                k.url = resourceURL + k.LocalResourcePath;
            }
        }
    }
}
