/*
 * Turns object lists into DataTables and sends a DataTable to the browser as an NPOI .xls
 * workbook. ConvertToDataTable builds its columns by reflection. ExportByWeb writes the whole
 * workbook into memory first and only then replaces the current response with it, so nothing is
 * sent if building the workbook throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;

namespace BatchService.Framework.Utility
{
    public static class ExcelUtil
    {
        /// <summary>
        /// One column per public property of T, one row per item.
        /// </summary>
        public static DataTable ConvertToDataTable<T>(List<T> list)
        {
            var table = new DataTable(typeof(T).Name);
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                // DataTable columns cannot be Nullable<T>, so an int? property becomes an int
                // column and its nulls are stored as DBNull.
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            foreach (var item in list)
            {
                var row = table.NewRow();
                foreach (var property in properties)
                {
                    row[property.Name] = property.GetValue(item, null) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Sends the table as an .xls download on the current response: a sheet named title with
        /// the captions as its first row and the named fields as its columns.
        /// </summary>
        public static void ExportByWeb(DataTable table, string title, string[] captions, string[] fields, string fileName)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet(title);
            var header = sheet.CreateRow(0);
            // Captions and fields pair by index; the header gets captions.Length cells, whatever
            // fields holds.
            for (int i = 0; i < captions.Length; i++)
            {
                header.CreateCell(i).SetCellValue(captions[i]);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                var row = sheet.CreateRow(r + 1);
                for (int i = 0; i < fields.Length; i++)
                {
                    // A field name the table lacks makes the DataTable indexer throw.
                    var value = table.Rows[r][fields[i]];
                    if (value is DateTime)
                    {
                        // Dates go in as text in a fixed format, not as Excel date cells; every
                        // other value, numbers included, goes in as text via GetString, with null
                        // and DBNull as empty.
                        row.CreateCell(i).SetCellValue(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    else
                    {
                        row.CreateCell(i).SetCellValue(StringHelper.GetString(value));
                    }
                }
            }
            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                bytes = stream.ToArray();
            }

            var response = HttpContext.Current.Response;
            // Clear drops output buffered so far, so the file is not mixed with page markup.
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            // The file name is URL-encoded so that non-ASCII characters survive in the header.
            response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fileName));
            response.BinaryWrite(bytes);
            response.Flush();
            // What the action renders after the download is not sent.
            response.SuppressContent = true;
        }
    }
}
