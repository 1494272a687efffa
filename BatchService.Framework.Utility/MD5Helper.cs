using System.Security.Cryptography;
using System.Text;

namespace BatchService.Framework.Utility
{
    public static class MD5Helper
    {
        /// <summary>
        /// The 32-character lower-case hex MD5 of the text's UTF-8 bytes: the form stored for
        /// back-office passwords.
        /// </summary>
        public static string MD5Encrypt3(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
