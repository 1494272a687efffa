using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using PalGain.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace peltaRia.Tests
{
    /// <summary>
    /// The site as its start joins it, on a new seeded in-memory database, and the HTTP request
    /// that Cookie and the controllers read.
    /// </summary>
    public static class Site
    {
        public static void Start()
        {
            MvcApplication.RegisterEngine("InMemory");
            Request();
        }

        public static T Resolve<T>()
        {
            return PalGainEngine.Instance.Resolve<T>();
        }

        public static HttpContext Request(string labId = null, string adminId = null)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1:8080/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            if (labId != null)
            {
                context.Request.Cookies.Add(new HttpCookie("login_user", labId));
            }
            if (adminId != null)
            {
                context.Request.Cookies.Add(new HttpCookie("login_admin", adminId));
            }
            HttpContext.Current = context;
            return context;
        }

        public static T Controller<T>() where T : Controller
        {
            var controller = Resolve<T>();
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller);
            return controller;
        }

        public static object Json(ActionResult result)
        {
            return ((JsonResult)result).Data;
        }
    }
}
