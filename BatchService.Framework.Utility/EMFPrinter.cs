/*
 * Turns an RDLC report definition into EMF bytes. The caller registers DataTables with
 * AddDataSource; Print then loads the XML, evaluates each text box's Value expressions against the
 * first row of those tables, lays the text out as glyph outlines at the box's offset plus the page
 * margin, and splits the flattened outlines into polygons. WriteEmf serialises the polygons as EMF
 * records in 0.1 mm logical units, choosing a black or white brush for each polygon from its
 * winding. Sizes stay in millimetres until points are placed, when UnitsPerMillimetre scales them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// Renders an RDLC report, filled from its data sources, to one EMF page. The production
    /// renderer is Microsoft ReportViewer, which runs on Windows only; this is its plain stand-in:
    /// it draws each text box of the report body at its place, its value's field expressions
    /// filled from the first row of the data source, as filled glyph outlines in the EMF.
    /// </summary>
    public class EMFPrinter : IDisposable
    {
        public enum PrintType
        {
            PdfFile
        }

        // One EMF logical unit is 0.1 mm.
        private const double UnitsPerMillimetre = 10;
        private readonly string _rdlcFile;
        /// <summary>
        /// Page size and top-left margin in millimetres, converted once by the constructor.
        /// </summary>
        private readonly double _widthMm, _heightMm, _topMm, _leftMm;
        /// <summary>
        /// Evaluate looks tables up by column name, not by this key.
        /// </summary>
        private readonly Dictionary<string, DataTable> _dataSources = new Dictionary<string, DataTable>();

        /// <summary>
        /// The page's width and height and its margins are in centimetres.
        /// </summary>
        public EMFPrinter(string rdlcFile, int width, int height, int top, int left, int bottom, int right)
        {
            _rdlcFile = rdlcFile;
            // Centimetres times ten: a width of 21 becomes 210 mm, later 2100 logical units.
            _widthMm = width * 10;
            _heightMm = height * 10;
            _topMm = top * 10;
            _leftMm = left * 10;
        }

        public void AddDataSource(string name, DataTable table)
        {
            // A second table under the same name replaces the first.
            _dataSources[name] = table;
        }

        public byte[] Print(PrintType printType)
        {
            var polygons = new List<PointF[]>();
            // Elements are matched by local name, so the report's XML namespace does not matter.
            var report = XDocument.Load(_rdlcFile);
            foreach (var textbox in report.Descendants().Where(e => e.Name.LocalName == "Textbox"))
            {
                // Every Value element under the box, one per text run, is evaluated, and the
                // results are joined into one string.
                var text = string.Concat(textbox.Descendants().Where(e => e.Name.LocalName == "Value").Select(e => Evaluate(e.Value)));
                if (text.Length == 0)
                {
                    continue;
                }
                // FontSize is searched among all descendants, so the first one found sets the size
                // for the whole box.
                var fontSize = ToMillimetres(textbox.Descendants().FirstOrDefault(e => e.Name.LocalName == "FontSize"), 3.528 * 10);
                // Only the box's direct Left and Top children count, each offset by the page
                // margin: a 1 cm margin and a Left of 2.5cm give 35 mm, or 350 units.
                var origin = new PointF((float)((_leftMm + ToMillimetres(Child(textbox, "Left"), 0)) * UnitsPerMillimetre),
                                        (float)((_topMm + ToMillimetres(Child(textbox, "Top"), 0)) * UnitsPerMillimetre));
                using (var path = new GraphicsPath())
                {
                    // The em size is given in logical units, so the glyphs land in the same 0.1 mm
                    // space as the origin.
                    path.AddString(text, Font(), 0, (float)(fontSize * UnitsPerMillimetre), origin, StringFormat.GenericDefault);
                    // Flattening replaces curves with line segments, so every remaining point is a
                    // polygon vertex.
                    path.Flatten();
                    var points = path.PathPoints;
                    var types = path.PathTypes;
                    var figure = new List<PointF>();
                    // The loop runs one step past the last point so the final figure is flushed
                    // inside the loop.
                    for (int i = 0; i <= points.Length; i++)
                    {
                        // A Start point opens a new figure; the previous one is kept only with
                        // three or more points, since fewer enclose no area.
                        if (i == points.Length || (types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start)
                        {
                            if (figure.Count > 2)
                            {
                                polygons.Add(figure.ToArray());
                            }
                            figure = new List<PointF>();
                        }
                        if (i < points.Length)
                        {
                            figure.Add(points[i]);
                        }
                    }
                }
            }
            return WriteEmf(polygons);
        }

        private static XElement Child(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        /// <summary>
        /// The FontFamily constructor throws ArgumentException when the named family is not
        /// installed, which falls back to the generic sans serif family.
        /// </summary>
        private static FontFamily Font()
        {
            try
            {
                return new FontFamily("WenQuanYi Micro Hei");
            }
            catch (ArgumentException)
            {
                return FontFamily.GenericSansSerif;
            }
        }

        /// <summary>
        /// An RDLC size such as 2.5cm, 1in, 10mm or 12pt, in millimetres.
        /// </summary>
        private static double ToMillimetres(XElement size, double defaultMm)
        {
            if (size == null)
            {
                return defaultMm;
            }
            // The value needs a non-negative number and one of four units; a negative size, a
            // missing unit or any other unit gives defaultMm.
            var match = Regex.Match(size.Value.Trim(), @"^([0-9.]+)\s*(cm|mm|in|pt)$");
            if (!match.Success)
            {
                return defaultMm;
            }
            // Invariant culture keeps the dot as the decimal separator whatever the server's
            // locale.
            var number = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case "cm": return number * 10;
                case "in": return number * 25.4;
                // A point is 1/72 inch: 12pt gives 12 * 25.4 / 72, about 4.23 mm.
                case "pt": return number * 25.4 / 72;
                default: return number;
            }
        }

        /// <summary>
        /// A literal, or an expression of string literals and Fields!Name.Value joined by &amp;.
        /// </summary>
        private string Evaluate(string value)
        {
            // Text without a leading = is a literal and is drawn unchanged.
            if (!value.StartsWith("="))
            {
                return value;
            }
            var text = "";
            // Drops a trailing scope argument, so =First(Fields!No.Value, "DataSet1") does not
            // print the data-set name as text.
            value = Regex.Replace(value, @",\s*""\w+""\s*\)", ")");
            // Only string literals and field references contribute, and operators and function
            // names are dropped: ="No. " & Fields!No.Value with No = 12 yields No. 12.
            foreach (Match part in Regex.Matches(value, "\"((?:[^\"]|\"\")*)\"|Fields!(\\w+)\\.Value"))
            {
                if (part.Groups[2].Success)
                {
                    // Takes the first table in the dictionary's enumeration that has the column
                    // and at least one row; with none, the field adds nothing.
                    var table = _dataSources.Values.FirstOrDefault(t => t.Columns.Contains(part.Groups[2].Value) && t.Rows.Count > 0);
                    text += table == null ? "" : StringHelper.GetString(table.Rows[0][part.Groups[2].Value]);
                }
                else
                {
                    // A doubled quote inside a literal stands for one quote character.
                    text += part.Groups[1].Value.Replace("\"\"", "\"");
                }
            }
            return text;
        }

        /// <summary>
        /// An EMF file: header, a black and a white solid brush, and one EMR_POLYGON16 per outline
        /// in path order: outlines turning as the largest one does are filled black, the others
        /// (the holes of letters) white.
        /// </summary>
        private byte[] WriteEmf(List<PointF[]> polygons)
        {
            // Page size in logical units, which the header also uses as device pixels of 0.1 mm.
            int width = (int)(_widthMm * UnitsPerMillimetre), height = (int)(_heightMm * UnitsPerMillimetre);
            var records = new List<byte[]>
            {
                Record(39, 1, 0, 0, 0),          // EMR_CREATEBRUSHINDIRECT: handle 1, BS_SOLID, black
                Record(39, 2, 0, 0xFFFFFF, 0)    // handle 2, white
            };
            // The outline with the largest absolute area stands for the outer shape, and its sign
            // gives the winding that means filled; with no polygons this is 0 and the loop adds
            // nothing.
            double outer = polygons.Select(Area).OrderByDescending(Math.Abs).FirstOrDefault();
            foreach (var polygon in polygons)
            {
                // Each polygon paints over earlier ones, so a hole shows white only if it comes
                // after its letter's outline in path order.
                records.Add(Record(37, Math.Sign(Area(polygon)) == Math.Sign(outer) ? 1 : 2));   // EMR_SELECTOBJECT
                // Body of EMR_POLYGON16: a bounds rectangle covering the whole page, the point
                // count, then the points.
                var bytes = new[] { 0, 0, width - 1, height - 1, polygon.Length }.SelectMany(BitConverter.GetBytes).ToList();
                foreach (var point in polygon)
                {
                    // Points are stored as 16-bit values, so coordinates must stay within ±32767
                    // units, about 3.28 m.
                    bytes.AddRange(BitConverter.GetBytes((short)Math.Round(point.X)));
                    bytes.AddRange(BitConverter.GetBytes((short)Math.Round(point.Y)));
                }
                records.Add(Record(86, bytes.ToArray()));   // EMR_POLYGON16
            }
            // No palette: nPalEntries 0, offPalEntries 16, and nSizeLast 20, the record's own
            // size.
            records.Add(Record(14, 0, 16, 20));   // EMR_EOF
            // nBytes: the 88-byte header plus every record.
            int size = 88 + records.Sum(r => r.Length);
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // EMR_HEADER: type, size, bounds in device units, frame in 0.01 mm (210 mm gives
                // 21000), ENHMETA_SIGNATURE, version, total bytes and record count including the
                // header.
                foreach (var value in new[] { 1, 88, 0, 0, width - 1, height - 1, 0, 0, (int)(_widthMm * 100), (int)(_heightMm * 100), 0x464D4520, 0x10000, size, records.Count + 1 })
                {
                    writer.Write(value);
                }
                // nHandles 3: the two brushes plus the reserved index 0.
                writer.Write((short)3);
                writer.Write((short)0);
                // No description or palette, then szlDevice in pixels and szlMillimeters in mm,
                // giving 10 pixels per mm to match UnitsPerMillimetre.
                foreach (var value in new[] { 0, 0, 0, width, height, (int)_widthMm, (int)_heightMm })
                {
                    writer.Write(value);
                }
                records.ForEach(writer.Write);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Shoelace formula: the sign gives the winding; (0,0),(10,0),(10,10),(0,10) gives +100,
        /// and the reverse order gives -100.
        /// </summary>
        private static double Area(PointF[] polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Length; i++)
            {
                var next = polygon[(i + 1) % polygon.Length];
                area += polygon[i].X * next.Y - next.X * polygon[i].Y;
            }
            return area / 2;
        }

        private static byte[] Record(int type, params int[] values)
        {
            // Each int becomes four bytes via BitConverter, in the machine's byte order.
            return Record(type, values.SelectMany(BitConverter.GetBytes).ToArray());
        }

        private static byte[] Record(int type, byte[] data)
        {
            // Every EMF record starts with its type and its total size, the 8 header bytes
            // included.
            return BitConverter.GetBytes(type).Concat(BitConverter.GetBytes(8 + data.Length)).Concat(data).ToArray();
        }

        public void Dispose()
        {
            // Only drops the references; the tables themselves are not disposed.
            _dataSources.Clear();
        }
    }
}
