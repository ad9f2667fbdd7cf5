/*
 * Maps URLs of the form controller/action/id to MVC, defaulting to the Keys controller's Index
 * action with an optional id, and leaves .axd handler requests alone.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace BrinoTra {
    public partial class MvcApplication {
        public static void RegisterRoutes(RouteCollection routes) {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Keys", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
