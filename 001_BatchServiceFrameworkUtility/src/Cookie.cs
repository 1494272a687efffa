/*
 * Reads, writes and expires cookies on the current HTTP request and response, and checks a user id
 * against the back-office user or lab tables resolved from the engine's container. Every member
 * reads HttpContext.Current, so none of them works outside a request.
 */
using System;
using System.Linq;
using System.Web;
using PalGain.Core;
using peltaRia.Data.Domain.Account;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// The login cookies of the current HTTP request.
    /// </summary>
    public static class Cookie
    {
        public static string GetValue(string name)
        {
            var cookie = HttpContext.Current.Request.Cookies[name];
            // An absent cookie gives null rather than empty text.
            return cookie == null ? null : cookie.Value;
        }

        public static void Save(string name, string value, int minutes)
        {
            // Expiry is server local time plus the given minutes; HttpOnly hides the value from
            // page scripts.
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(name, value) { Expires = DateTime.Now.AddMinutes(minutes), HttpOnly = true });
        }

        public static void Remove(string name)
        {
            // Removing the cookie from the request hides it from later reads in the same request,
            // and the empty cookie dated a day back makes the browser delete its copy.
            HttpContext.Current.Request.Cookies.Remove(name);
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(name, "") { Expires = DateTime.Now.AddDays(-1) });
        }

        /// <summary>
        /// True when the id names a back-office user (isAdmin) or an approved lab (State 1).
        /// </summary>
        public static bool isValidUser(string id, bool isAdmin)
        {
            int userId;
            // A null or non-numeric id is rejected before any lookup.
            if (!int.TryParse(id, out userId))
            {
                return false;
            }
            if (isAdmin)
            {
                return PalGainEngine.Instance.Resolve<IRespository<UserInfo>>().GetById(userId) != null;
            }
            return PalGainEngine.Instance.Resolve<IRespository<UserRequestInfo>>().Table.Any(p => p.Id == userId && p.State == 1);
        }
    }
}
