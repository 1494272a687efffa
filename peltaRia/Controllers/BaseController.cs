/*
 * Turns an HTML fragment into a PDF download. It wraps the fragment in a page with a font rule,
 * writes it to a private temp folder, runs the wkhtmltopdf program on it and writes the produced
 * file to the response. The folder is removed afterwards, whether or not the steps succeed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Web.Mvc;

namespace peltaRia.Controllers
{
    public class BaseController : Controller
    {
        /// <summary>
        /// Sends the PDF of the HTML to the browser as a download, set in the font at fontPath
        /// (the machine's CJK font where that file is missing). wkhtmltopdf renders it.
        /// </summary>
        protected void RenderToPDF(string html, string fontPath)
        {
            // A fresh GUID folder for each call keeps simultaneous renders from overwriting each
            // other's page.html and page.pdf.
            var folder = Path.Combine(Path.GetTempPath(), "peltaRia-pdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var family = System.IO.File.Exists(fontPath) ? "url('file://" + fontPath + "')" : "local('WenQuanYi Micro Hei')";
                var htmlFile = Path.Combine(folder, "page.html");
                var pdfFile = Path.Combine(folder, "page.pdf");
                System.IO.File.WriteAllText(htmlFile, "<html><head><meta charset=\"utf-8\"><style>@font-face{font-family:PageFont;src:" + family
                    + ";} body{font-family:PageFont,'WenQuanYi Micro Hei',sans-serif;}</style></head><body>" + html + "</body></html>");
                // UseShellExecute must be false for EnvironmentVariables to be passed to the child
                // process.
                var start = new ProcessStartInfo("wkhtmltopdf", "-q --encoding utf-8 \"" + htmlFile + "\" \"" + pdfFile + "\"") { UseShellExecute = false };
                // Lets the Qt-based renderer run without a display.
                start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (var process = Process.Start(start))
                {
                    process.WaitForExit(120000);
                }
                Response.Clear();
                Response.ContentType = "application/pdf";
                Response.AddHeader("Content-Disposition", "attachment;filename=result.pdf");
                Response.BinaryWrite(System.IO.File.ReadAllBytes(pdfFile));
                Response.Flush();
                // Stops anything written later in the request, such as a view, from being added
                // after the PDF bytes.
                Response.SuppressContent = true;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
