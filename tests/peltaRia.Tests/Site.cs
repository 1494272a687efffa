/*
 * Test fixtures that boot the site on an in-memory engine and fake one HTTP request at a time, so
 * tests can call controllers and read back their output. Start registers the engine and opens a
 * first request. Each later Request call replaces the shared worker and HttpContext.Current.
 * Controller binds a resolved controller to that request, and Body reads what the request wrote.
 * Lab and Round seed data through the site's own services.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using BatchService.Framework.Utility;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.Account;
using peltaRia.Service.QC;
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
        static Site()
        {
            // Mono's HttpCookie reads the web configuration, which needs the application's paths;
            // reading it takes over ConfigurationManager, which keeps the test's settings here.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            // Forces ConfigurationManager to load the test's own configuration before its config
            // system is captured; reading index 0 assumes at least one app setting exists.
            ConfigurationManager.AppSettings.Get(0);
            var settings = configSystem.GetValue(null);
            var domain = AppDomain.CurrentDomain;
            // Hosting values the web configuration reads, so it resolves the application root to
            // the test's output folder and its virtual path to "/".
            domain.SetData(".appPath", domain.BaseDirectory);
            domain.SetData(".appVPath", "/");
            domain.SetData(".appDomain", "*");
            domain.SetData(".appId", "peltaRia.Tests");
            WebConfigurationManager.GetSection("system.web/httpCookies");
            // Restores the captured config system, so later ConfigurationManager reads still see
            // the test's settings.
            configSystem.SetValue(null, settings);
        }

        public static void Start()
        {
            MvcApplication.RegisterEngine("InMemory");
            // Opens an anonymous GET request so HttpContext.Current exists before any test
            // resolves services or controllers.
            Request();
        }

        /// <summary>
        /// Worker of the latest Request call; Body reads only this one, so it must be set by Start
        /// or Request first.
        /// </summary>
        private static Worker worker;

        /// <summary>
        /// The bytes the current request sent as its response body.
        /// </summary>
        public static byte[] Body()
        {
            // Flushing pushes buffered output through the worker's SendResponse overrides into its
            // Body stream.
            HttpContext.Current.Response.Flush();
            return worker.Body.ToArray();
        }

        /// <summary>
        /// Fakes a request to "Home/Index" with no query, capturing response bytes in Body rather
        /// than in the StringWriter given to the base.
        /// </summary>
        private class Worker : SimpleWorkerRequest
        {
            public readonly MemoryStream Body = new MemoryStream();
            private readonly string contentType;
            private readonly byte[] requestBody;

            public Worker(string contentType, byte[] requestBody) : base("Home/Index", "", new StringWriter())
            {
                this.contentType = contentType;
                this.requestBody = requestBody;
            }

            public override string GetHttpVerbName()
            {
                // A request with a body is sent as POST; without one it is sent as GET.
                return requestBody == null ? "GET" : "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (requestBody != null && index == HeaderContentType) return contentType;
                // For example, a 12-byte body reports Content-Length "12".
                if (requestBody != null && index == HeaderContentLength) return requestBody.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return requestBody;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // With the body preloaded in full, ASP.NET takes it from GetPreloadedEntityBody
                // and does not ask for more.
                return requestBody != null;
            }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                Body.Write(data, 0, length);
            }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                var data = File.ReadAllBytes(filename);
                // A negative length means the rest of the file: a 100-byte file at offset 10 with
                // length -1 writes 90 bytes.
                Body.Write(data, (int)offset, length < 0 ? data.Length - (int)offset : (int)length);
            }
        }

        public static T Resolve<T>()
        {
            return PalGainEngine.Instance.Resolve<T>();
        }

        public static HttpContext Request(string labId = null, string adminId = null, string contentType = null, byte[] body = null)
        {
            worker = new Worker(contentType, body);
            var context = new HttpContext(worker);
            // Gives the request a fresh, writable in-process session with a 20-minute timeout, so
            // session data never carries over between requests.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            // The login cookies as the site's login saves them.
            if (labId != null)
            {
                Cookie.Save("login_user", labId, 60);
            }
            if (adminId != null)
            {
                Cookie.Save("login_admin", adminId, 60);
            }
            // Moves whatever cookies the response now holds, such as the login cookies, into the
            // request, so controllers read them as if the browser had sent them back.
            foreach (var name in context.Response.Cookies.AllKeys)
            {
                context.Request.Cookies.Add(context.Response.Cookies[name]);
            }
            // Clearing them keeps the setup cookies out of the response under test.
            context.Response.Cookies.Clear();
            return context;
        }

        public static T Controller<T>() where T : Controller
        {
            var controller = Resolve<T>();
            // Binds the controller to the current request with empty route data, so call Request
            // first with the wanted login.
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller);
            return controller;
        }

        /// <summary>
        /// A lab as the back office stores it, approved (State 1) unless told otherwise.
        /// </summary>
        public static UserRequestInfo Lab(string code, int state = 1)
        {
            var lab = new UserRequestInfo { CompanyName = code + "医院", LabName = "输血科", LabCode = code, LabLoginName = code, LabPassword = "123456",
                ManagerName = "张三", ManagerEmail = code + "@lab.test", OperatorEmail = code + ".op@lab.test", ProjectId = 1, State = state,
                RequestTime = DateTime.Now, UpdateTime = DateTime.Now };
            Resolve<AccountService>().InsertUserRequestInfo(lab);
            return lab;
        }

        /// <summary>
        /// A round with a registration (project 1) for each lab.
        /// </summary>
        public static QCDistribution Round(string distNo, params UserRequestInfo[] labs)
        {
            var qc = Resolve<QCService>();
            var round = new QCDistribution { DistNo = distNo, IssuedDate = DateTime.Today, CloseDate = DateTime.Today.AddDays(30) };
            // The registrations read round.Id after this save, so they use whatever id the save
            // gave the round.
            qc.SaveQcDistribution(round);
            foreach (var lab in labs)
            {
                qc.SaveQcDistributionRegister(new QCDistributionRegisterInfo { QCDistributionId = round.Id, LabId = lab.Id, ProjectId = 1, ModifyTime = DateTime.Now });
            }
            return round;
        }

        public static List<EmileInfo> Queued()
        {
            return Resolve<AccountService>().GetUnSentEmails().ToList();
        }

        public static object Json(ActionResult result)
        {
            // Throws InvalidCastException when the action returned anything other than a
            // JsonResult.
            return ((JsonResult)result).Data;
        }
    }
}
