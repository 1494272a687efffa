/*
 * Checks the report and export actions of BackstageController, UserUIController and QCService.
 * ScoredRegistration builds a complete scored case: a round for QC1, reference answers, two points
 * for each item and patient, a submitted sheet with one wrong answer, and a successful
 * DoStatistics run. The other tests read the last response through Site.Body. They open xls output
 * with NPOI through Sheet, check a PDF header or its text extracted by pdftotext, or count dark
 * pixels in a drawn envelope image. Template and output paths are built from the test run's base
 * directory.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using GemBox.Spreadsheet;
using NPOI.HSSF.UserModel;
using peltaRia.Controllers;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Models.Backstage;
using peltaRia.Service.Account;
using peltaRia.Service.QC;
using Xunit;

namespace peltaRia.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// The base directory of the test run, from which the Excel templates and output folders
        /// are located.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public ReportTests()
        {
            Site.Start();
        }

        /// <summary>
        /// Two points for each scored item and patient of the round.
        /// </summary>
        private static void ScoreEachItem(int roundId)
        {
            // Seven fields times three patients gives 21 approval rows, each scoring 2.
            foreach (var field in new[] { "11", "12", "21", "22", "31", "32", "33" })
            {
                for (int patient = 1; patient <= 3; patient++)
                {
                    Site.Resolve<QCService>().SaveApproval(new ApprovalInfo { QCDistributionID = roundId, FieldName = field, FieldPatient = patient.ToString(), Score = 2 });
                }
            }
        }

        /// <summary>
        /// A round with its reference answers and a point for each item, and the lab's submitted
        /// answers, one of them wrong.
        /// </summary>
        private static QCDistributionRegisterInfo ScoredRegistration()
        {
            var qc = Site.Resolve<QCService>();
            // The round has a single registration, for QC1, so the Single call below holds.
            var round = Site.Round("2017-1", Site.Lab("QC1"));
            var answers = new AnswerInfoViewModel
            {
                Part1 = new AnswerInfoViewModel.Part1Class(), Part2 = new AnswerInfoViewModel.Part2Class(), Part3 = new AnswerInfoViewModel.Part3Class(),
                Part4 = new AnswerInfoViewModel.Part4Class(), Part5 = new AnswerInfoViewModel.Part5Class(), Part6 = new AnswerInfoViewModel.Part6Class(),
                Result_11_1 = "cb7_Right111", Result_12_1 = "cb7_Right121"
            };
            var backstage = Site.Controller<BackstageController>();
            backstage.SaveStandAnswerInfo(new QCDistributionRegisterInfoViewModel { QCDistributionId = round.Id, AnswerInfo = answers });
            ScoreEachItem(round.Id);
            var registration = qc.GetQcDistributionRegisters().Single();
            var sheet = QCDistributionRegisterInfoViewModel.FromEntity(registration);
            // The reference answer for item 11, patient 1 is Right111 and the lab answers
            // Right112, so that item is wrong. Item 12, patient 1 matches the reference.
            sheet.AnswerInfo.Result_11_1 = "cb7_Right112";
            sheet.AnswerInfo.Result_12_1 = "cb7_Right121";
            sheet.IsSubmit = true;
            backstage.saveAnswerInfo(sheet);
            // DoStatistics must answer "ok" before any scores are read.
            Assert.Equal("ok", Site.Json(backstage.DoStatistics(round.Id)));
            return registration;
        }

        [Fact]
        public void The_result_report_holds_the_lab_and_its_scores_and_is_sent_as_pdf()
        {
            var registration = ScoredRegistration();
            var stat = Site.Resolve<QCService>().GetResultSpercentages().Single();
            Assert.Equal(2, stat.ABO_Score);

            // The registration's scores go to ExportPDF as a JSON string.
            var scores = Newtonsoft.Json.JsonConvert.SerializeObject(QCDistributionRegisterInfoViewModel.FromEntity(registration).Scores);
            // ExportPDF fills the template and returns the workbook. The asserts read the lab
            // code, hospital name and score cells from the named worksheet; N18 holds text, while
            // AA10 and X24 hold numbers.
            var ws = Site.Resolve<QCService>().ExportPDF(Path.Combine(Bin, "Excel", "template.xlsx"), registration, scores).Worksheets["报表1"];
            Assert.Equal("QC1", ws.Cells["C6"].Value);
            Assert.Equal("QC1医院", ws.Cells["C10"].Value);
            Assert.Equal("2", ws.Cells["N18"].Value);
            Assert.Equal(2.0, ws.Cells["AA10"].Value);
            Assert.Equal(1.0, ws.Cells["X24"].Value);

            // A copy of the template named after the round's DistNo is put in place before ToExcel
            // runs.
            File.Copy(Path.Combine(Bin, "Excel", "template.xlsx"), Path.Combine(Bin, "Excel", "2017-1.xlsx"), true);
            Site.Controller<BackstageController>().ToExcel(registration.Id);
            // The response body must begin with the PDF signature "%PDF".
            Assert.Equal("%PDF", Encoding.ASCII.GetString(Site.Body(), 0, 4));
        }

        [Fact]
        public void The_envelope_is_drawn_for_the_lab()
        {
            var lab = Site.Lab("QC1");
            var round = Site.Round("2017-1", lab);
            // TrimEnd('/') makes GetParent return the parent of the base directory itself. The
            // files folder there is created before PrintEnvelope runs.
            Directory.CreateDirectory(Path.Combine(Directory.GetParent(Bin.TrimEnd('/')).FullName, "files"));
            // PrintEnvelope answers with a URL. Only its file name is used, to find the image
            // under Reports/temp.
            var url = (string)Site.Json(Site.Controller<BackstageController>().PrintEnvelope(lab.Id, round.Id));
            var file = Path.Combine(Directory.GetParent(Bin.TrimEnd('/')).FullName, "Reports", "temp", Path.GetFileName(url));
            using (var image = new Bitmap(file))
            {
                int dark = 0;
                // Every second pixel in each direction is sampled over the top half of the image.
                // A sample counts as dark if it is not fully transparent and its brightness is
                // below 0.5. For an 800x600 image, the count must lie between 200 and 24000.
                for (int x = 0; x < image.Width; x += 2)
                {
                    for (int y = 0; y < image.Height / 2; y += 2)
                    {
                        var pixel = image.GetPixel(x, y);
                        dark += pixel.A > 0 && pixel.GetBrightness() < 0.5 ? 1 : 0;
                    }
                }
                Assert.InRange(dark, 200, image.Width * image.Height / 20);
            }
        }

        [Fact]
        public void The_lab_list_is_sent_as_xls_with_the_captions_and_a_row_a_lab()
        {
            Site.Lab("QC1");
            Site.Lab("QC2");
            // QC3 has state 0 and is left out: LastRowNum 2 means the caption row plus two labs.
            Site.Lab("QC3", state: 0);
            Site.Controller<BackstageController>().LabExcel();
            var sheet = Sheet();
            Assert.Equal("实验室编号", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(2, sheet.LastRowNum);
            Assert.Equal("QC2医院", sheet.GetRow(2).GetCell(2).StringCellValue);

            var accounts = Site.Resolve<AccountService>();
            var earlier = accounts.GetUserRequestInfo().Single(p => p.LabCode == "QC2");
            // QC2's UpdateTime is moved before the range used below, so the dated export leaves it
            // out.
            earlier.UpdateTime = new DateTime(2016, 5, 1);
            accounts.UpdateUserRequestInfo(earlier);
            // A new request is made so that the body read next comes from LabExcelDate only.
            Site.Request();
            Site.Controller<BackstageController>().LabExcelDate(DateTime.Today, DateTime.Now.AddDays(1));
            sheet = Sheet();
            Assert.Equal(1, sheet.LastRowNum);
            Assert.Equal("QC1", sheet.GetRow(1).GetCell(0).StringCellValue);
        }

        private static NPOI.SS.UserModel.ISheet Sheet()
        {
            // Reads the body of the last response as an xls workbook and returns its first sheet.
            return new HSSFWorkbook(new MemoryStream(Site.Body())).GetSheetAt(0);
        }

        [Fact]
        public void The_statistics_count_the_ticked_and_empty_answers_of_the_submitted_sheets()
        {
            var round = Site.Round("2017-1", Site.Lab("QC1"), Site.Lab("QC2"), Site.Lab("QC3"));
            var backstage = Site.Controller<BackstageController>();
            var sheets = Site.Resolve<QCService>().GetQcDistributionRegisters().OrderBy(p => p.Id).ToList().Select(QCDistributionRegisterInfoViewModel.FromEntity).ToList();
            for (int i = 0; i < 3; i++)
            {
                // Sheets 0 and 2 tick CB3_11 and sheet 1 leaves it empty; all three tick CB5_11.
                // Only sheets 0 and 1 are submitted, so the expected counts are 1 ticked, 1 empty,
                // and 2 in column 10 of row 3.
                sheets[i].AnswerInfo.Part1 = new AnswerInfoViewModel.Part1Class { CB3_11 = i == 1 ? null : "on" };
                sheets[i].AnswerInfo.Part2 = new AnswerInfoViewModel.Part2Class { CB5_11 = "on" };
                sheets[i].IsSubmit = i < 2;
                backstage.saveAnswerInfo(sheets[i]);
            }
            backstage.downloadStat(round.Id);
            var stat = Sheet();
            Func<int, int, string> cell = (row, column) => stat.GetRow(row).GetCell(column).StringCellValue;
            Assert.Equal(new[] { "满意", "1" }, new[] { cell(1, 0), cell(1, 1) });
            Assert.Equal(new[] { "不满意", "1" }, new[] { cell(2, 0), cell(2, 1) });
            Assert.Equal(new[] { "盐水试管", "2" }, new[] { cell(3, 0), cell(3, 10) });
        }

        [Fact]
        public void The_labs_of_a_round_are_sent_as_xls_by_lab_code()
        {
            // QC2 is registered before QC1 but is expected in the second data row, so rows follow
            // lab code. The QC3 lab, registered for another round, is left out.
            var round = Site.Round("2017-1", Site.Lab("QC2"), Site.Lab("QC1"));
            Site.Round("2017-2", Site.Lab("QC3"));
            Site.Controller<BackstageController>().OutputUnderTakenLabs(round.Id);
            var sheet = Sheet();
            Assert.Equal(2, sheet.LastRowNum);
            Assert.Equal("QC1", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("QC2医院", sheet.GetRow(2).GetCell(2).StringCellValue);
            Assert.Equal("QC2.op@lab.test", sheet.GetRow(2).GetCell(11).StringCellValue);
        }

        [Fact]
        public void The_quality_details_hold_the_chosen_columns_and_the_lab_scores()
        {
            var registration = ScoredRegistration();
            Site.Request();
            // The filter is passed as JSON. With option1 set to "1", column 20 carries that
            // option's caption and column 21 carries the lab score.
            Site.Controller<BackstageController>().Quality_Excel("{\"QCid\": " + registration.QCDistributionId + ", \"option1\": \"1\"}");
            var sheet = Sheet();
            Assert.Equal("1: 收到日期", sheet.GetRow(0).GetCell(20).StringCellValue);
            Assert.Equal("实验室得分", sheet.GetRow(0).GetCell(21).StringCellValue);
            Assert.Equal("QC1", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.StartsWith("ABO分:2,", sheet.GetRow(1).GetCell(21).StringCellValue);
        }

        [Fact]
        public void A_sheet_without_the_identification_part_is_scored_with_the_others()
        {
            var round = Site.Round("2017-1", Site.Lab("QC1"), Site.Lab("QC2"));
            var backstage = Site.Controller<BackstageController>();
            var reference = new AnswerInfoViewModel
            {
                Part1 = new AnswerInfoViewModel.Part1Class(), Part2 = new AnswerInfoViewModel.Part2Class(), Part3 = new AnswerInfoViewModel.Part3Class(),
                Part4 = new AnswerInfoViewModel.Part4Class(), Part5 = new AnswerInfoViewModel.Part5Class { CB12_111 = "True" }, Part6 = new AnswerInfoViewModel.Part6Class()
            };
            backstage.SaveStandAnswerInfo(new QCDistributionRegisterInfoViewModel { QCDistributionId = round.Id, AnswerInfo = reference });
            var qc = Site.Resolve<QCService>();
            ScoreEachItem(round.Id);
            foreach (var registration in qc.GetQcDistributionRegisters().ToList())
            {
                var sheet = QCDistributionRegisterInfoViewModel.FromEntity(registration);
                // Both labs submit with Part5 null. DoStatistics must still answer "ok" and give
                // each lab 2.0 for KangtiIdentity_Score.
                sheet.AnswerInfo.Part5 = null;
                sheet.IsSubmit = true;
                backstage.saveAnswerInfo(sheet);
            }
            Assert.Equal("ok", Site.Json(backstage.DoStatistics(round.Id)));
            Assert.Equal(new[] { 2.0, 2.0 }, qc.GetResultSpercentages().Select(p => p.KangtiIdentity_Score));
        }

        [Fact]
        public void The_printed_result_is_a_pdf_of_the_posted_html()
        {
            var lab = Site.Lab("QC1");
            var round = Site.Round("2017-1", lab);
            Site.Request(labId: lab.Id.ToString());
            // PdfPrint2 receives the HTML inside a JSON string. The PDF in the body is written to
            // a temporary file, and pdftotext prints its text to standard output ("-").
            Site.Controller<UserUIController>().PdfPrint2(round.Id, "{\"html\": \"<h2>QC1 成绩 98</h2>\"}", lab.Id);
            var pdf = Path.GetTempFileName();
            File.WriteAllBytes(pdf, Site.Body());
            var text = Process.Start(new ProcessStartInfo("pdftotext", pdf + " -") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
            Assert.Contains("QC1 成绩 98", text);
        }
    }
}
