/*
 * Runs KeysController.ExtractKeyFilter by hand on a fake request body, once as XML and once as
 * JSON, and checks that the filter stores a list of key objects in the action parameter named by
 * VariableName.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using BrinoTra.Controllers;
using BrinoTra.Models;
using Xunit;

namespace BrinoTra.Tests
{
    public class ExtractKeyFilterTests
    {
        /// <summary>
        /// Only ContentType and InputStream are overridden, so any other request member the filter
        /// touched would throw from the HttpRequestBase base.
        /// </summary>
        class Request : HttpRequestBase
        {
            public string Type;
            public Stream Body;
            public override string ContentType { get { return Type; } set { Type = value; } }
            public override Stream InputStream { get { return Body; } }
        }

        class Context : HttpContextBase
        {
            public Request Req;
            public override HttpRequestBase Request { get { return Req; } }
        }

        [Theory]
        [InlineData("text/xml", "<keys><key><title>a</title></key><key><language>fr</language><title>b</title></key></keys>")]
        [InlineData("application/json; charset=utf-8", "[{\"title\":\"a\"},{\"title\":\"b\",\"language\":\"fr\"}]")]
        public void ReadsTheBodyIntoTheNamedParameterWithDefaults(string type, string body)
        {
            // The JSON case carries a charset after the media type, so matching on the exact
            // header would fail that case.
            var http = new Context { Req = new Request { Type = type, Body = new MemoryStream(Encoding.UTF8.GetBytes(body)) } };
            var controller = new ReflectedControllerDescriptor(typeof(KeysController));
            // Help serves only as a real action to build the descriptor; the parameter dictionary
            // starts empty, so whatever the asserts read was put there by the filter.
            var context = new ActionExecutingContext(
                new ControllerContext(http, new RouteData(), new KeysController()),
                new ReflectedActionDescriptor(typeof(KeysController).GetMethod("Help"), "Help", controller),
                new Dictionary<string, object>());

            new KeysController.ExtractKeyFilter { VariableName = "keys" }.OnActionExecuting(context);

            var keys = (List<key>)context.ActionParameters["keys"];
            Assert.Equal(new[] { "a", "b" }, new[] { keys[0].title, keys[1].title });
            Assert.Equal(new[] { "en", "fr" }, new[] { keys[0].language, keys[1].language });
            // Fields absent from the body get defaults, language en and AllowEmailContact false,
            // while the second key's explicit fr overrides the language default.
            Assert.Equal(new bool?[] { false, false }, new[] { keys[0].AllowEmailContact, keys[1].AllowEmailContact });
        }
    }
}
