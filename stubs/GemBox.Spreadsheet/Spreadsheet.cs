// Stand-in for GemBox.Spreadsheet, a commercial library that no registry serves. NPOI reads the
// xlsx workbook; Save writes the sheet's values as a plain PDF grid with PDFsharp (no Excel
// layout engine). Like the free mode that the key "FREE-LIMITED-KEY" names, a sheet may hold
// at most 150 rows and a workbook 5 sheets. Only the members that the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        internal static string LicenseKey;

        public static void SetLicense(string serialKey)
        {
            LicenseKey = serialKey;
        }
    }

    public class LoadOptions
    {
        public static readonly LoadOptions XlsxDefault = new LoadOptions();
    }

    public class ExcelFile
    {
        private const int FreeRowLimit = 150;
        private const int FreeSheetLimit = 5;
        private IWorkbook _workbook;
        private readonly Dictionary<string, ExcelWorksheet> _worksheets = new Dictionary<string, ExcelWorksheet>();

        public ExcelFile()
        {
            if (SpreadsheetInfo.LicenseKey == null)
            {
                throw new InvalidOperationException("SpreadsheetInfo.SetLicense must be called first.");
            }
            _workbook = new XSSFWorkbook();
        }

        public ExcelWorksheetCollection Worksheets
        {
            get { return new ExcelWorksheetCollection(_workbook, _worksheets); }
        }

        /// <summary>
        /// options is ignored, and the stream is always read as xlsx through NPOI, whereas GemBox
        /// reads the format that the options name.
        /// </summary>
        public static ExcelFile Load(Stream stream, LoadOptions options)
        {
            var file = new ExcelFile { _workbook = new XSSFWorkbook(stream) };
            if (SpreadsheetInfo.LicenseKey == "FREE-LIMITED-KEY")
            {
                if (file._workbook.NumberOfSheets > FreeSheetLimit)
                {
                    throw new InvalidOperationException("The free mode reads at most " + FreeSheetLimit + " sheets.");
                }
                for (int i = 0; i < file._workbook.NumberOfSheets; i++)
                {
                    if (file._workbook.GetSheetAt(i).LastRowNum >= FreeRowLimit)
                    {
                        throw new InvalidOperationException("The free mode reads at most " + FreeRowLimit + " rows a sheet.");
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// Sends the workbook's first sheet to the response as a PDF download named fileName.
        /// </summary>
        public void Save(HttpResponseBase response, string fileName)
        {
            // This always writes a PDF of the first sheet, whatever extension fileName has; GemBox
            // picks the output format from that extension.
            var bytes = Worksheets[_workbook.GetSheetName(0)].ToPdf();
            response.Clear();
            response.ContentType = "application/pdf";
            response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fileName));
            response.BinaryWrite(bytes);
            response.Flush();
        }
    }

    public class ExcelWorksheetCollection
    {
        private readonly IWorkbook _workbook;
        private readonly Dictionary<string, ExcelWorksheet> _worksheets;

        internal ExcelWorksheetCollection(IWorkbook workbook, Dictionary<string, ExcelWorksheet> worksheets)
        {
            _workbook = workbook;
            _worksheets = worksheets;
        }

        /// <summary>
        /// The same worksheet each time, so that its print options stay set.
        /// </summary>
        public ExcelWorksheet this[string name]
        {
            get
            {
                ExcelWorksheet worksheet;
                if (!_worksheets.TryGetValue(name, out worksheet))
                {
                    var sheet = _workbook.GetSheet(name);
                    worksheet = sheet == null ? null : new ExcelWorksheet(sheet);
                    _worksheets[name] = worksheet;
                }
                return worksheet;
            }
        }
    }

    public class ExcelWorksheet
    {
        internal readonly ISheet Sheet;

        internal ExcelWorksheet(ISheet sheet)
        {
            Sheet = sheet;
            PrintOptions = new PrintOptions();
        }

        public CellRange Cells
        {
            get { return new CellRange(Sheet); }
        }

        public ColumnCollection Columns
        {
            get { return new ColumnCollection(Sheet); }
        }

        public PrintOptions PrintOptions { get; private set; }

        internal byte[] ToPdf()
        {
            var rows = new List<string[]>();
            int columnCount = 0;
            // Cells come out as plain text in a 7-point font inside a light gray grid, without the
            // sheet's number formats, merges, column widths or styles, which GemBox's PDF output
            // keeps.
            for (int r = 0; r <= Sheet.LastRowNum; r++)
            {
                var row = Sheet.GetRow(r);
                var values = new string[row == null || row.LastCellNum < 0 ? 0 : row.LastCellNum];
                for (int c = 0; c < values.Length; c++)
                {
                    values[c] = Convert.ToString(ExcelCell.Read(row.GetCell(c)));
                }
                rows.Add(values);
                columnCount = Math.Max(columnCount, values.Length);
            }
            while (rows.Count > 0 && rows[rows.Count - 1].All(string.IsNullOrEmpty))
            {
                rows.RemoveAt(rows.Count - 1);
            }

            PdfFontResolver.Install();
            var font = new XFont(PdfFontResolver.FamilyName, 7);
            var document = new PdfDocument();
            int pagesWide = Math.Max(1, PrintOptions.FitWorksheetWidthToPages);
            int columnsPerPage = Math.Max(1, (columnCount + pagesWide - 1) / pagesWide);
            const double margin = 20, rowHeight = 12;
            for (int first = 0; first < Math.Max(1, columnCount); first += columnsPerPage)
            {
                for (int top = 0; top < Math.Max(1, rows.Count);)
                {
                    var page = document.AddPage();
                    page.Orientation = PdfSharp.PageOrientation.Landscape;
                    double width = (page.Width.Point - 2 * margin) / columnsPerPage;
                    int rowsPerPage = (int)((page.Height.Point - 2 * margin) / rowHeight);
                    using (var gfx = XGraphics.FromPdfPage(page))
                    {
                        for (int r = top; r < Math.Min(rows.Count, top + rowsPerPage); r++)
                        {
                            double y = margin + (r - top) * rowHeight;
                            for (int c = first; c < Math.Min(columnCount, first + columnsPerPage); c++)
                            {
                                var rect = new XRect(margin + (c - first) * width, y, width, rowHeight);
                                gfx.DrawRectangle(XPens.LightGray, rect);
                                if (c < rows[r].Length && !string.IsNullOrEmpty(rows[r][c]))
                                {
                                    gfx.DrawString(rows[r][c], font, XBrushes.Black, new XPoint(rect.X + 1, rect.Y + 9));
                                }
                            }
                        }
                    }
                    top += rowsPerPage;
                }
            }
            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }
    }

    public class PrintOptions
    {
        public int FitWorksheetWidthToPages { get; set; }

        /// <summary>
        /// Nothing in this stub reads it, so setting it changes no output; only
        /// FitWorksheetWidthToPages splits the columns over pages.
        /// </summary>
        public bool FitToPage { get; set; }
    }

    public class CellRange
    {
        private readonly ISheet _sheet;

        internal CellRange(ISheet sheet)
        {
            _sheet = sheet;
        }

        public ExcelCell this[string name]
        {
            get
            {
                var match = Regex.Match(name.ToUpperInvariant(), "^([A-Z]+)([0-9]+)$");
                int column = 0;
                foreach (var ch in match.Groups[1].Value)
                {
                    column = column * 26 + (ch - 'A' + 1);
                }
                return new ExcelCell(_sheet, int.Parse(match.Groups[2].Value) - 1, column - 1);
            }
        }
    }

    public class ExcelCell
    {
        private readonly ISheet _sheet;
        private readonly int _row;
        private readonly int _column;

        internal ExcelCell(ISheet sheet, int row, int column)
        {
            _sheet = sheet;
            _row = row;
            _column = column;
        }

        public object Value
        {
            get
            {
                var row = _sheet.GetRow(_row);
                return Read(row == null ? null : row.GetCell(_column));
            }
            set
            {
                var row = _sheet.GetRow(_row) ?? _sheet.CreateRow(_row);
                var cell = row.GetCell(_column) ?? row.CreateCell(_column);
                if (value == null)
                {
                    cell.SetBlank();
                }
                else if (value is string)
                {
                    cell.SetCellValue((string)value);
                }
                else
                {
                    // Every other value is turned into a double, so a bool is stored as 1 or 0 and
                    // a DateTime throws InvalidCastException, whereas GemBox keeps both with their
                    // own type.
                    cell.SetCellValue(Convert.ToDouble(value));
                }
            }
        }

        internal static object Read(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }
    }

    public class ColumnCollection
    {
        private readonly ISheet _sheet;

        internal ColumnCollection(ISheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// Removes count columns from index on, moving the later columns left.
        /// </summary>
        public void Remove(int index, int count)
        {
            for (int r = _sheet.FirstRowNum; r <= _sheet.LastRowNum; r++)
            {
                var row = _sheet.GetRow(r);
                if (row == null || row.LastCellNum <= index)
                {
                    continue;
                }
                int last = row.LastCellNum;
                for (int c = index; c < last; c++)
                {
                    var target = new ExcelCell(_sheet, r, c);
                    target.Value = c + count < last ? ExcelCell.Read(row.GetCell(c + count)) : null;
                }
            }
        }
    }

    /// <summary>
    /// PDFsharp finds no system fonts off Windows: every face is served from one CJK TrueType
    /// font file of the machine.
    /// </summary>
    internal class PdfFontResolver : IFontResolver
    {
        internal const string FamilyName = "Sheet";
        private static readonly string[] Candidates =
        {
            "/usr/share/fonts/truetype/arphic-gbsn00lp/gbsn00lp.ttf",
            "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"
        };

        internal static void Install()
        {
            if (!(GlobalFontSettings.FontResolver is PdfFontResolver))
            {
                GlobalFontSettings.FontResolver = new PdfFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(FamilyName);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Candidates.First(File.Exists));
        }
    }
}
