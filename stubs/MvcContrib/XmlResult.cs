// Stand-in for MvcContrib's XmlResult, which no package registry here serves: it writes the
// object with XmlSerializer as text/xml.
using System.Web.Mvc;
using System.Xml.Serialization;

namespace MvcContrib.ActionResults
{
    public class XmlResult : ActionResult
    {
        private readonly object _objectToSerialize;

        public XmlResult(object objectToSerialize)
        {
            _objectToSerialize = objectToSerialize;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            response.ContentType = "text/xml";
            if (_objectToSerialize != null)
                new XmlSerializer(_objectToSerialize.GetType()).Serialize(response.Output, _objectToSerialize);
        }
    }
}
