/*
 * Adds extension methods on Consts that read barcode layout, image size, home page, mail and SSL
 * settings from the application's appSettings. The Consts argument is never used; it only lets
 * callers write the settings as method calls on a Consts value. Each call reads and parses the
 * setting again, so nothing is cached.
 */
using System;
using PalGain.Core;
using System.Configuration;
using peltaRia.Data.Domain.Backstage;

namespace peltaRia.Service.Common
{
    public static class ConstsExtension
    {
        /// <summary>
        /// int.Parse throws FormatException when the value is not an integer. A missing key returns
        /// null from AppSettings, so ToString throws NullReferenceException.
        /// </summary>
        public static int BarcodeFontSize(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeFontSize"].ToString());
        }

        public static int BarcodeLeft(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeLeft"].ToString());

        }
        public static int BarcodeTop(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeTop"].ToString());

        }
        public static int BarcodeStringTop(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeStringTop"].ToString());

        }
        public static int BarcodeStringFontSize(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeStringFontSize"].ToString());

        }
        public static int BarcodeHeight(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeHeight"].ToString());
        }
        public static int BarcodeWidth(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarcodeWidth"].ToString());
        }
        public static int ImageWidth(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["ImageWidth"].ToString());
        }
        public static int ImageHeight(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["ImageHeight"].ToString());
        }
        /// <summary>
        /// Reads the key spelled BarocdeStringLeft, so the config entry must use that exact
        /// spelling.
        /// </summary>
        public static int BarcodeStringLeft(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["BarocdeStringLeft"].ToString());
        }
        /// <summary>
        /// String settings are returned as stored, and no parsing or trimming is applied.
        /// </summary>
        public static string BarcodeType(this Consts obj)
        {
            return ConfigurationManager.AppSettings["BarcodeType"].ToString();
        }

        public static string HomePageUrl(this Consts obj)
        {
            return ConfigurationManager.AppSettings["HomePageUrl"].ToString();
        }

        public static string mailFrom(this Consts obj)
        {
            return ConfigurationManager.AppSettings["mailFrom"].ToString();
        }

        public static string mailPwd(this Consts obj)
        {
            return ConfigurationManager.AppSettings["mailPwd"].ToString();
        }

        public static string mailHost(this Consts obj)
        {
            return ConfigurationManager.AppSettings["mailHost"].ToString();
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsEnableSSL(this Consts obj)
        {
            // Boolean.Parse accepts only "true" or "false" in any letter case, with surrounding
            // whitespace allowed; values such as "1" or "yes" throw FormatException.
            return Boolean.Parse(ConfigurationManager.AppSettings["IsEnableSSL"].ToString());
        }
        public static int SSLPort(this Consts obj)
        {
            return int.Parse(ConfigurationManager.AppSettings["SSLPort"].ToString());
        }
    }
}
