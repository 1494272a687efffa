/*
 * Extension methods on Consts that return print-size and EMF size and margin integers taken from
 * the application's appSettings, each falling back to a fixed default when its key is absent. Each
 * method looks the key up on every call, so nothing is cached. All eight methods follow the same
 * pattern, and only their key and default differ.
 */
using System.Configuration;
using PalGain.Core;

namespace peltaRia.Service
{
    public static class ConstsExtension
    {
        public static int PrintWidth(this Consts a)
        {
            // The key is read twice, once for this null test and once for parsing. A missing key
            // yields null and takes the default branch.
            if (ConfigurationManager.AppSettings["PrintWidth"] != null)
            {
                // A present but non-numeric value makes int.Parse throw FormatException, and a
                // value outside the Int32 range makes it throw OverflowException. The default is
                // used only when the key is absent, not when its value is bad.
                return int.Parse(ConfigurationManager.AppSettings["PrintWidth"].ToString());
            }
            else
            {
                // With no PrintWidth key, callers get 2000. PrintHeight falls back to the same
                // value.
                return 2000;
            }
        }

        public static int PrintHeight(this Consts a)
        {
            if (ConfigurationManager.AppSettings["PrintHeight"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["PrintHeight"].ToString());
            }
            else
            {
                return 2000;
            }
        }
        public static int EMFWidth(this Consts a)
        {
            if (ConfigurationManager.AppSettings["EMFWidth"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["EMFWidth"].ToString());
            }
            else
            {
                // The EMF width and height defaults differ, at 25 and 24, so the two cannot be
                // assumed equal.
                return 25;
            }
        }

        public static int EMFHeight(this Consts a)
        {
            if (ConfigurationManager.AppSettings["EMFHeight"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["EMFHeight"].ToString());
            }
            else
            {
                return 24;
            }
        }
        public static int EMFTop(this Consts a)
        {
            if (ConfigurationManager.AppSettings["EMFTop"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["EMFTop"].ToString());
            }
            else
            {
                // Each of the four EMF margin methods defaults to 0 when its key is absent.
                return 0;
            }
        }
        public static int EMFLeft(this Consts a)
        {
            if (ConfigurationManager.AppSettings["EMFLeft"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["EMFLeft"].ToString());
            }
            else
            {
                return 0;
            }
        }
        public static int EMFBottom(this Consts a)
        {
            if (ConfigurationManager.AppSettings["EMFBottom"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["EMFBottom"].ToString());
            }
            else
            {
                return 0;
            }
        }
        public static int EMFRight(this Consts a)
        {
            if (ConfigurationManager.AppSettings["EMFRight"] != null)
            {
                return int.Parse(ConfigurationManager.AppSettings["EMFRight"].ToString());
            }
            else
            {
                return 0;
            }
        }
    }
}
