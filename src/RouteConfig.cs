/*
 * Ignores .axd handler URLs, then maps Web API requests by controller and action and MVC requests
 * by controller only.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace ELGGAPI
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapHttpRoute(
               name: "DefaultApi",
            routeTemplate: "api/{controller}/{action}/{id}",
               defaults: new { id = System.Web.Http.RouteParameter.Optional }
            );

            // This pattern has no {action} segment, so every request matched here runs Index. Both
            // "/Home" and "/" run HomeController.Index.
            routes.MapRoute(
                name: "Default1",
                url: "{controller}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
