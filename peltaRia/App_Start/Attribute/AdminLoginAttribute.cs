/*
 * Action filter that lets an action run only when the login_admin cookie holds a non-empty value
 * that Cookie.isValidUser accepts with its admin flag set to true; any other request goes to the
 * backstage login page.
 */
using BatchService.Framework.Utility;
using System;
using System.Web;
using System.Web.Mvc;

namespace peltaRia.App_Start.Attribute
{
    public class AdminLoginAttribute:ActionFilterAttribute
    {
       
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var useID = Cookie.GetValue("login_admin");
            if (useID != null && useID != "" && Cookie.isValidUser(useID, true))
            {
                base.OnActionExecuting(filterContext);
            }
            else {
                // Setting Result stops the action from running, and the current absolute URL is
                // passed along as returnurl.
                filterContext.Result = new RedirectResult(string.Format("~/Backstage/Login?returnurl={0}", filterContext.RequestContext.HttpContext.Request.Url.AbsoluteUri));
            }
        }
    }
}
