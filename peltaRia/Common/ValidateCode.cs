/*
 * Produces random validation codes and draws a code as a JPEG picture. Both methods take their
 * numbers from a cryptographic RandomNumberGenerator through Next, and the caller passes the
 * string from CreateValidateCode to CreateValidateGraphic.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace peltaRia.Common
{
    /// <summary>
    /// The validation code of the login pages and its picture.
    /// </summary>
    public class ValidateCode
    {
        private const string Characters = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        /// <summary>
        /// Reads four random bytes as an unsigned integer and returns 0 to max-1. A max of 0 throws
        /// DivideByZeroException.
        /// </summary>
        private static int Next(RandomNumberGenerator generator, int max)
        {
            var buffer = new byte[4];
            generator.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        public string CreateValidateCode(int length)
        {
            var code = new char[length];
            using (var generator = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < length; i++)
                {
                    code[i] = Characters[Next(generator, Characters.Length)];
                }
            }
            return new string(code);
        }

        /// <summary>
        /// The picture is 18 pixels wide per character plus 10, so a four-character code gives 82
        /// by 30. The ten silver lines are drawn before the text, so the text stays on top.
        /// </summary>
        public byte[] CreateValidateGraphic(string validateCode)
        {
            using (var generator = RandomNumberGenerator.Create())
            using (var image = new Bitmap(validateCode.Length * 18 + 10, 30))
            using (var g = Graphics.FromImage(image))
            using (var font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold))
            {
                g.Clear(Color.White);
                for (int i = 0; i < 10; i++)
                {
                    g.DrawLine(Pens.Silver, Next(generator, image.Width), Next(generator, image.Height), Next(generator, image.Width), Next(generator, image.Height));
                }
                g.DrawString(validateCode, font, Brushes.DarkBlue, 4, 3);
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Jpeg);
                    return stream.ToArray();
                }
            }
        }
    }
}
