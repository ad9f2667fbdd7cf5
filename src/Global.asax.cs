/*
 * Starts the MVC application, registering area routes first and then the application's own routes.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace BrinoTra {
    public partial class MvcApplication : System.Web.HttpApplication  {
        protected void Application_Start() {
            AreaRegistration.RegisterAllAreas();

            // Runs after area registration, so these routes are matched only after the area
            // routes.
            RegisterRoutes(RouteTable.Routes);
        }
    }
}
