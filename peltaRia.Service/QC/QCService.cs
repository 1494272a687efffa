/*
 * Fills a named worksheet of an xlsx template for one lab's registration in a QC round, and also
 * wraps the repositories for rounds, registrations, standard answers, approvals and
 * per-registration statistics. ExportPDF reads the lab details from the registration, fixed
 * positions of a JSON score array, and every registration and statistics row of the same round.
 * From these it writes copied values, counts, sums and answer shares, runs ZService over the
 * round's data, and returns the workbook in memory. The SendMail overloads chain from a lab id to
 * a lab record, then to a template, a body and a recipient, and end by storing an EmileInfo record
 * through AccountService. GetReportImage renders an RDLC file with EMFPrinter, draws the result
 * onto a bitmap and writes it under a "files" folder. Deleting a round deletes its stored
 * registrations first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using BatchService.Framework.Utility;
using peltaRia.Service.Account;
using System.Drawing;
using System.Drawing.Imaging;

namespace peltaRia.Service.QC
{
    /// <summary>
    /// Holds no state of its own besides the injected repositories and AccountService. Every query
    /// method returns the repository Table unfiltered, so callers compose their own Where clauses
    /// on it.
    /// </summary>
    public class QCService
    {
        /// <summary>
        /// Used for the menu/template lookups, the lab lookups and storing outgoing mail records.
        /// </summary>
        private AccountService _accountService;
        private IRespository<QCDistribution> _qcDistributions;
        private IRespository<QCDistributionRegisterInfo> _qcDistributionRegisters;
        private readonly IRespository<StandAnswerInfo> _standAnswerInfo;
        private readonly IRespository<ApprovalInfo> _approvalInfos;
        /// <summary>
        /// Per-registration answer statistics; ExportPDF groups these by answer value and ZService
        /// receives the same list.
        /// </summary>
        private IRespository<Resultspercentage> _Resultspercentage;
        /// <summary>
        /// Only assigns the dependencies; no repository is touched until a method runs.
        /// </summary>
        public QCService(IRespository<QCDistribution> i_qcDistributions, IRespository<QCDistributionRegisterInfo> i_qcDistributionRegisters, IRespository<StandAnswerInfo> i_standAnswerInfo, IRespository<ApprovalInfo> i_approvalInfos, IRespository<Resultspercentage> i_Resultspercentage, AccountService i_accountService)
        {
            _Resultspercentage = i_Resultspercentage;
            _approvalInfos = i_approvalInfos;
            _qcDistributions = i_qcDistributions;
            _qcDistributionRegisters = i_qcDistributionRegisters;
            _accountService = i_accountService;
            _standAnswerInfo = i_standAnswerInfo;
        }

        /// <summary>
        /// The value passed as QCid goes straight to GetById, so it is treated as the statistics
        /// row's own key, not filtered by round.
        /// </summary>
        public Resultspercentage GetResultSpercentage(int QCid)
        {
            return  _Resultspercentage.GetById(QCid);
        }

        /// <summary>
        /// Inserts without checking Id, unlike the Save methods further down that choose between
        /// insert and update.
        /// </summary>
        public void AddResultspercentage(Resultspercentage info)
        {
            _Resultspercentage.Insert(info);
        }

        /// <summary>
        /// ExportPDF narrows this by QCDistributionId and then materialises it with ToList before
        /// grouping.
        /// </summary>
        public IQueryable<Resultspercentage> GetResultSpercentages()
        {
            return _Resultspercentage.Table;
        }

        /// <summary>
        /// Updates the given entity as is; it must already exist in the store.
        /// </summary>
        public void UpdateResultspercentage(Resultspercentage info)
        {
            _Resultspercentage.Update(info);
        }

        /// <summary>
        /// 导出装载excel报表
        /// </summary>
        /// <param name="excelPath">excel的路径</param>
        /// <param name="regInfo">数据</param>
        /// <param name="scores"></param>
        public ExcelFile ExportPDF(string excelPath, QCDistributionRegisterInfo regInfo, string scores)
        {
            // GemBox requires a license call before any workbook object is used, so this comes
            // ahead of the new ExcelFile and the Load.
            SpreadsheetInfo.SetLicense("FREE-LIMITED-KEY");

            // The empty workbook is replaced straight away by the loaded template. The file is
            // opened read-only and its stream is closed right after Load, so edits below stay in
            // memory and the template on disk is untouched.
            ExcelFile ef = new ExcelFile();
            using (FileStream stream = new FileStream(excelPath, FileMode.Open, FileAccess.Read))
            {
                ef = ExcelFile.Load(stream, LoadOptions.XlsxDefault);
            }
            // Every cell write in this method goes to this single sheet, found by its name in the
            // template.
            ExcelWorksheet ws = ef.Worksheets["报表1"];

            // Preconditions on scores: it must be a JSON array with at least 33 elements, because
            // positions 0 to 32 are read directly. Each element must be an object carrying the
            // StandValue, Score, RealValue and RealScore properties that are read below.
            JArray scoreList = JsonConvert.DeserializeObject(scores) as JArray;

            // All registrations of the same round. Its Count is the denominator for the share
            // columns filled from Abo1–RH3 and is also written to X24.
            var allRegisters = GetQcDistributionRegisters().Where(p => p.QCDistributionInfo.Id == regInfo.QCDistributionInfo.Id).ToList();
            // Statistics rows for the whole round. They are grouped below and are also passed to
            // ZService, whose results are read back from this same list.
            List<Resultspercentage> DBStatistics = GetResultSpercentages().Where(p => p.QCDistributionId==regInfo.QCDistributionInfo.Id).ToList();




            // Header block: the lab fields and the project id go into fixed cells in column C.
            ws.Cells["C6"].Value = regInfo.LabInfo.LabCode;
            ws.Cells["C8"].Value = regInfo.LabInfo.ManagerName;
            ws.Cells["C10"].Value = regInfo.LabInfo.CompanyName;
            ws.Cells["C14"].Value = regInfo.LabInfo.Address;
            ws.Cells["C18"].Value = regInfo.LabInfo.PostCode;
            ws.Cells["C21"].Value = regInfo.ProjectId;

            // Array positions are not taken in order. Positions 0, 2 and 4 become a, b and c,
            // which fill column L rows 6–8. Positions 1, 3 and 5 become d, e and f, which fill
            // column M. Positions 9–11 are the three Identity entries, positions 6–8 are g to i,
            // and positions 12–32 run j to ad.
            var aSCORE = scoreList[0];
            var bSCORE = scoreList[2];
            var cSCORE = scoreList[4];
            var dSCORE = scoreList[1];
            var eSCORE = scoreList[3];
            var fSCORE = scoreList[5];
            var Identity1 = scoreList[9];
            var Identity2 = scoreList[10];
            var Identity3 = scoreList[11];

            var gSCORE = scoreList[6];
            var hSCORE = scoreList[7];
            var iSCORE = scoreList[8];

            var jSCORE = scoreList[12];
            var kSCORE = scoreList[13];
            var lSCORE = scoreList[14];
            var mSCORE = scoreList[15];
            var nSCORE = scoreList[16];
            var oSCORE = scoreList[17];
            var pSCORE = scoreList[18];
            var qSCORE = scoreList[19];
            var rSCORE = scoreList[20];
            var sSCORE = scoreList[21];
            var tSCORE = scoreList[22];
            var uSCORE = scoreList[23];
            var vSCORE = scoreList[24];
            var wSCORE = scoreList[25];
            var xSCORE = scoreList[26];
            var ySCORE = scoreList[27];
            var zSCORE = scoreList[28];
            var aaSCORE = scoreList[29];
            var abSCORE = scoreList[30];
            var acSCORE = scoreList[31];
            var adSCORE = scoreList[32];

            // Positions 24–32 fill L11:N13 row by row with the middle two swapped. For example,
            // row 11 takes v (24) in L, x (26) in M and w (25) in N.
            ws.Cells["L11"].Value = vSCORE["StandValue"].ToString();
            ws.Cells["M11"].Value = xSCORE["StandValue"].ToString();
            ws.Cells["N11"].Value = wSCORE["StandValue"].ToString();
            ws.Cells["L12"].Value = ySCORE["StandValue"].ToString();
            ws.Cells["M12"].Value = aaSCORE["StandValue"].ToString();
            ws.Cells["N12"].Value = zSCORE["StandValue"].ToString();
            ws.Cells["L13"].Value = abSCORE["StandValue"].ToString();
            ws.Cells["M13"].Value = adSCORE["StandValue"].ToString();
            ws.Cells["N13"].Value = acSCORE["StandValue"].ToString();

            ws.Cells["L6"].Value = aSCORE["StandValue"].ToString();
            ws.Cells["L7"].Value = bSCORE["StandValue"].ToString();
            ws.Cells["L8"].Value = cSCORE["StandValue"].ToString();
            ws.Cells["M6"].Value = dSCORE["StandValue"].ToString();
            ws.Cells["M7"].Value = eSCORE["StandValue"].ToString();
            ws.Cells["M8"].Value = fSCORE["StandValue"].ToString();
            // An empty StandValue is shown as "未检出". Any other value is prefixed, so a StandValue
            // of "X" becomes "检出抗X". The same rule is reused for AF5:AF7 and for the AI cells
            // further down.
            ws.Cells["N6"].Value = Identity1["StandValue"].ToString() == "" ? "未检出" : "检出抗" + Identity1["StandValue"].ToString();
            ws.Cells["N7"].Value = Identity2["StandValue"].ToString() == "" ? "未检出" : "检出抗" + Identity2["StandValue"].ToString();
            ws.Cells["N8"].Value = Identity3["StandValue"].ToString() == "" ? "未检出" : "检出抗" + Identity3["StandValue"].ToString();

            // The Score field of g–i, the three Identity entries, and j–u lands in L27:Q29, with
            // one column per group of three entries.
            ws.Cells["L27"].Value = gSCORE["Score"].ToString();
            ws.Cells["L28"].Value = hSCORE["Score"].ToString();
            ws.Cells["L29"].Value = iSCORE["Score"].ToString();

            ws.Cells["M27"].Value = Identity1["Score"].ToString();
            ws.Cells["M28"].Value = Identity2["Score"].ToString();
            ws.Cells["M29"].Value = Identity3["Score"].ToString();

            ws.Cells["N27"].Value = jSCORE["Score"].ToString();
            ws.Cells["N28"].Value = kSCORE["Score"].ToString();
            ws.Cells["N29"].Value = lSCORE["Score"].ToString();

            ws.Cells["O27"].Value = mSCORE["Score"].ToString();
            ws.Cells["O28"].Value = nSCORE["Score"].ToString();
            ws.Cells["O29"].Value = oSCORE["Score"].ToString();

            ws.Cells["P27"].Value = pSCORE["Score"].ToString();
            ws.Cells["P28"].Value = qSCORE["Score"].ToString();
            ws.Cells["P29"].Value = rSCORE["Score"].ToString();

            ws.Cells["Q27"].Value = sSCORE["Score"].ToString();
            ws.Cells["Q28"].Value = tSCORE["Score"].ToString();
            ws.Cells["Q29"].Value = uSCORE["Score"].ToString();

            // These lines copy cells that are already filled instead of reading the JSON again, so
            // they must stay after L6:M8 and Q27:Q29 are written, or they would copy template
            // content.
            ws.Cells["V5"].Value = ws.Cells["L6"].Value;
            ws.Cells["W11"].Value = ws.Cells["L6"].Value;
            ws.Cells["V6"].Value = ws.Cells["L7"].Value;
            ws.Cells["W15"].Value = ws.Cells["L7"].Value;
            ws.Cells["V7"].Value = ws.Cells["L8"].Value;
            ws.Cells["W19"].Value = ws.Cells["L8"].Value;

            ws.Cells["W5"].Value = ws.Cells["M6"].Value;
            ws.Cells["X11"].Value = ws.Cells["M6"].Value;
            ws.Cells["W6"].Value = ws.Cells["M7"].Value;
            ws.Cells["X15"].Value = ws.Cells["M7"].Value;
            ws.Cells["W7"].Value = ws.Cells["M8"].Value;
            ws.Cells["X19"].Value = ws.Cells["M8"].Value;

            ws.Cells["X5"].Value = ws.Cells["Q27"].Value;
            ws.Cells["X6"].Value = ws.Cells["Q28"].Value;
            ws.Cells["X7"].Value = ws.Cells["Q29"].Value;

            // RealValue of a–f goes into columns W and X at rows 10, 14 and 18, next to the
            // StandValue copies placed at rows 11, 15 and 19.
            ws.Cells["W10"].Value = aSCORE["RealValue"].ToString();
            ws.Cells["W14"].Value = bSCORE["RealValue"].ToString();
            ws.Cells["W18"].Value = cSCORE["RealValue"].ToString();
            ws.Cells["X10"].Value = dSCORE["RealValue"].ToString();
            ws.Cells["X14"].Value = eSCORE["RealValue"].ToString();
            ws.Cells["X18"].Value = fSCORE["RealValue"].ToString();
            // allIns and allOut are only scratch parse targets for the totals below; despite their
            // names, they are reassigned for each pair.
            double hospitalTotal = 0, bloodTotal = 0, identityTotal = 0, allIns = 0, allOut = 0;
            int allInsNum = 0, allOutNum = 0;



            // Each count adds 1 for an entry whose RealScore text is anything other than exactly
            // "0". For example, RealScores "5", "0" and "0.0" for a, b and c give allInsNum = 2,
            // because "0.0" does not match the text "0".
            allInsNum += aSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allInsNum += bSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allInsNum += cSCORE["RealScore"].ToString() == "0" ? 0 : 1;

            allOutNum += dSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allOutNum += eSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allOutNum += fSCORE["RealScore"].ToString() == "0" ? 0 : 1;

            ws.Cells["M18"].Value = allInsNum;
            ws.Cells["M19"].Value = allOutNum;


            // N18 and N19 show the Score of a and d only. O18 multiplies that Score by the count
            // above, so a Score of "10" with allInsNum 2 gives 20. int.Parse throws if Score is
            // not whole-number text.
            ws.Cells["N18"].Value = aSCORE["Score"].ToString();
            ws.Cells["N19"].Value = dSCORE["Score"].ToString();
            ws.Cells["O18"].Value = int.Parse(aSCORE["Score"].ToString()) * allInsNum;
            ws.Cells["O19"].Value = int.Parse(dSCORE["Score"].ToString()) * allOutNum;
            // TryParse leaves 0 when the text does not parse. AA10 is a plus d, AA14 is b plus e,
            // and AA18 is c plus f. For example, RealScores 4 and 6 give AA10 = 10.
            double.TryParse(aSCORE["RealScore"].ToString(), out allOut);
            double.TryParse(dSCORE["RealScore"].ToString(), out allIns);
            hospitalTotal = allOut + allIns;
            ws.Cells["AA10"].Value = hospitalTotal;
            double.TryParse(bSCORE["RealScore"].ToString(), out allOut);
            double.TryParse(eSCORE["RealScore"].ToString(), out allIns);
            bloodTotal = allOut + allIns;
            ws.Cells["AA14"].Value = bloodTotal;
            double.TryParse(cSCORE["RealScore"].ToString(), out allOut);
            double.TryParse(fSCORE["RealScore"].ToString(), out allIns);
            identityTotal = allOut + allIns;
            ws.Cells["AA18"].Value = identityTotal;
            // Y21 sums the RealScore of a–c and Y22 sums d–f. Unlike the TryParse lines above,
            // double.Parse here throws on text that is not numeric.
            ws.Cells["Y21"].Value = double.Parse(aSCORE["RealScore"].ToString()) + double.Parse(bSCORE["RealScore"].ToString()) + double.Parse(cSCORE["RealScore"].ToString());
            ws.Cells["Y22"].Value = double.Parse(dSCORE["RealScore"].ToString()) + double.Parse(eSCORE["RealScore"].ToString()) + double.Parse(fSCORE["RealScore"].ToString());

            // Number of registrations in the whole round, whatever their project.
            ws.Cells["X24"].Value = allRegisters.Count();





            ws.Cells["AF5"].Value = ws.Cells["N6"].Value;
            ws.Cells["AF6"].Value = ws.Cells["N7"].Value;
            ws.Cells["AF7"].Value = ws.Cells["N8"].Value;

            // Each of g, h and i gets its RealValue, its StandValue and its RealScore at rows
            // 11/12, 15/16 and 19/20 of columns AF and AH.
            ws.Cells["AF11"].Value = gSCORE["RealValue"].ToString();
            ws.Cells["AF12"].Value = gSCORE["StandValue"].ToString();
            ws.Cells["AH11"].Value = gSCORE["RealScore"].ToString();
            ws.Cells["AF15"].Value = hSCORE["RealValue"].ToString();
            ws.Cells["AF16"].Value = hSCORE["StandValue"].ToString();
            ws.Cells["AH15"].Value = hSCORE["RealScore"].ToString();
            ws.Cells["AF19"].Value = iSCORE["RealValue"].ToString();
            ws.Cells["AF20"].Value = iSCORE["StandValue"].ToString();
            ws.Cells["AH19"].Value = iSCORE["RealScore"].ToString();
            // The sum is read back from the AH cells just written, so each RealScore must be
            // numeric text or double.Parse throws. The result is reused for O20 and for AJ22.
            double All = double.Parse(ws.Cells["AH11"].Value.ToString()) + double.Parse(ws.Cells["AH15"].Value.ToString()) + double.Parse(ws.Cells["AH19"].Value.ToString());
            // Same counting rule as allInsNum: the g–i entries whose RealScore text is not "0".
            int allinputnum = 0;
            allinputnum += gSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputnum += hSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputnum += iSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            ws.Cells["M20"].Value = allinputnum;
            ws.Cells["O20"].Value = All;


            // Real and standard answers of the Identity entries use the same empty-to-"未检出" rule
            // as N6:N8, and their RealScore goes into AK.
            ws.Cells["AI11"].Value = Identity1["RealValue"].ToString() == "" ? "未检出" : "检出抗" + Identity1["RealValue"].ToString();
            ws.Cells["AI12"].Value = Identity1["StandValue"].ToString() == "" ? "未检出" : "检出抗" + Identity1["StandValue"].ToString();
            ws.Cells["AK11"].Value = Identity1["RealScore"].ToString();
            ws.Cells["AI15"].Value = Identity2["RealValue"].ToString() == "" ? "未检出" : "检出抗" + Identity2["RealValue"].ToString();
            ws.Cells["AI16"].Value = Identity2["StandValue"].ToString() == "" ? "未检出" : "检出抗" + Identity2["StandValue"].ToString();
            ws.Cells["AK15"].Value = Identity2["RealScore"].ToString();
            ws.Cells["AI19"].Value = Identity3["RealValue"].ToString() == "" ? "未检出" : "检出抗" + Identity3["RealValue"].ToString();
            ws.Cells["AI20"].Value = Identity3["StandValue"].ToString() == "" ? "未检出" : "检出抗" + Identity3["StandValue"].ToString();
            ws.Cells["AK19"].Value = Identity3["RealScore"].ToString();


            // For projects 2, 3 and 4, only the AI answer texts are blanked; the AK scores stay
            // and still count in the Identity sum below.
            if (regInfo.ProjectId == 2 || regInfo.ProjectId == 3 || regInfo.ProjectId == 4)
            {
                ws.Cells["AI11"].Value = "";
                ws.Cells["AI12"].Value = "";
                ws.Cells["AI15"].Value = "";
                ws.Cells["AI16"].Value = "";
                ws.Cells["AI19"].Value = "";
                ws.Cells["AI20"].Value = "";
            }

            // Read back from AK11, AK15 and AK19, so this must stay after those cells are set. The
            // sum feeds AJ23 and O21.
            double Identity = double.Parse(ws.Cells["AK11"].Value.ToString()) + double.Parse(ws.Cells["AK15"].Value.ToString()) + double.Parse(ws.Cells["AK19"].Value.ToString());
            //质控结果总分
            ws.Cells["AJ22"].Value = All;
            ws.Cells["AJ23"].Value = Identity;
            // Counts the Identity entries whose RealScore text is not "0", for M21.
            int allinputid = 0;
            allinputid += Identity1["RealScore"].ToString() == "0" ? 0 : 1;
            allinputid += Identity2["RealScore"].ToString() == "0" ? 0 : 1;
            allinputid += Identity3["RealScore"].ToString() == "0" ? 0 : 1;

            ws.Cells["M21"].Value = allinputid;
            ws.Cells["O21"].Value = Identity;


            // For j–r, StandValue goes into row 5–7 of columns AP–AR. Each entry also gets its
            // RealValue and StandValue as a pair at rows 11/12, 15/16 or 19/20 in its own column.
            ws.Cells["AP5"].Value = jSCORE["StandValue"].ToString();
            ws.Cells["AP11"].Value = jSCORE["RealValue"].ToString();
            ws.Cells["AP12"].Value = jSCORE["StandValue"].ToString();
            ws.Cells["AQ5"].Value = kSCORE["StandValue"].ToString();
            ws.Cells["AQ11"].Value = kSCORE["RealValue"].ToString();
            ws.Cells["AQ12"].Value = kSCORE["StandValue"].ToString();
            ws.Cells["AR5"].Value = lSCORE["StandValue"].ToString();
            ws.Cells["AR11"].Value = lSCORE["RealValue"].ToString();
            ws.Cells["AR12"].Value = lSCORE["StandValue"].ToString();

            ws.Cells["AP6"].Value = mSCORE["StandValue"].ToString();
            ws.Cells["AP15"].Value = mSCORE["RealValue"].ToString();
            ws.Cells["AP16"].Value = mSCORE["StandValue"].ToString();
            ws.Cells["AQ6"].Value = nSCORE["StandValue"].ToString();
            ws.Cells["AQ15"].Value = nSCORE["RealValue"].ToString();
            ws.Cells["AQ16"].Value = nSCORE["StandValue"].ToString();
            ws.Cells["AR6"].Value = oSCORE["StandValue"].ToString();
            ws.Cells["AR15"].Value = oSCORE["RealValue"].ToString();
            ws.Cells["AR16"].Value = oSCORE["StandValue"].ToString();

            ws.Cells["AP7"].Value = pSCORE["StandValue"].ToString();
            ws.Cells["AP19"].Value = pSCORE["RealValue"].ToString();
            ws.Cells["AP20"].Value = pSCORE["StandValue"].ToString();
            ws.Cells["AQ7"].Value = qSCORE["StandValue"].ToString();
            ws.Cells["AQ19"].Value = qSCORE["RealValue"].ToString();
            ws.Cells["AQ20"].Value = qSCORE["StandValue"].ToString();
            ws.Cells["AR7"].Value = rSCORE["StandValue"].ToString();
            ws.Cells["AR19"].Value = rSCORE["RealValue"].ToString();
            ws.Cells["AR20"].Value = rSCORE["StandValue"].ToString();
            // AU11, AU15 and AU19 each sum three RealScores (j–l, m–o and p–r). AS22 then adds
            // those three cells together again.
            ws.Cells["AU11"].Value = double.Parse(jSCORE["RealScore"].ToString()) + double.Parse(kSCORE["RealScore"].ToString()) + double.Parse(lSCORE["RealScore"].ToString());
            ws.Cells["AU15"].Value = double.Parse(mSCORE["RealScore"].ToString()) + double.Parse(nSCORE["RealScore"].ToString()) + double.Parse(oSCORE["RealScore"].ToString());
            ws.Cells["AU19"].Value = double.Parse(pSCORE["RealScore"].ToString()) + double.Parse(qSCORE["RealScore"].ToString()) + double.Parse(rSCORE["RealScore"].ToString());
            ws.Cells["AS22"].Value = double.Parse(ws.Cells["AU11"].Value.ToString()) + double.Parse(ws.Cells["AU15"].Value.ToString()) + double.Parse(ws.Cells["AU19"].Value.ToString());

            // Counts the j–r entries whose RealScore text is not "0", out of nine.
            int allinputbb = 0;
            allinputbb += jSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += kSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += lSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += mSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += nSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += oSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += pSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += qSCORE["RealScore"].ToString() == "0" ? 0 : 1;
            allinputbb += rSCORE["RealScore"].ToString() == "0" ? 0 : 1;

            ws.Cells["M22"].Value = allinputbb;
            ws.Cells["O22"].Value = ws.Cells["AS22"].Value;


            // Total of the five counts above, covering entries a–r and the three Identity entries.
            ws.Cells["M24"].Value = allinputnum + allInsNum + allinputid + allinputbb + allOutNum;
            // Reads O18 to O23 back from the sheet as text. O23 is not written by this method, so
            // its value must already be present in the loaded template.
            ws.Cells["O24"].Value = double.Parse(ws.Cells["O18"].Value.ToString()) + double.Parse(ws.Cells["O19"].Value.ToString()) + double.Parse(ws.Cells["O20"].Value.ToString()) + double.Parse(ws.Cells["O21"].Value.ToString()) + double.Parse(ws.Cells["O22"].Value.ToString()) + double.Parse(ws.Cells["O23"].Value.ToString());


            // Each distinct Abo1 value gets one row from U27 downward, and its share goes into V.
            // The share is the number of statistics rows with that value divided by the number of
            // registrations in the round, rounded to 4 places. For example, 3 of 8 gives 0.375.
            // Shares add up to 1 only when each registration has exactly one statistics row.
            var abo1 = DBStatistics.Select(p => p.Abo1).Distinct().ToList();
            string cellNumber = "U";
            int cellRowNumber = 27;

            abo1.ForEach(stat =>
            {
                // The raw value is written first and replaced by "未填写" when it is the empty
                // string, so a blank answer still gets a labelled row.
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = stat;
                // Logs every distinct value as it is placed.
                BatchService.Framework.Utility.LogHelper.Info("stat:" + stat);
                if (stat == "")
                {
                    ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = "未填写";
                }

                var count = DBStatistics.Count(p => p.Abo1 == stat);
                var  percentage = (double)count / (double)allRegisters.Count();

                ws.Cells[string.Format("{0}{1}", "V", cellRowNumber)].Value = Math.Round(percentage, 4);
                cellRowNumber++;
            });

            // Same layout as Abo1, with values in W and shares in X, again starting at row 27.
            var abo2 = DBStatistics.Select(p => p.Abo2).Distinct().ToList();
            cellNumber = "W";
            cellRowNumber = 27;
            abo2.ForEach(stat =>
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = stat;
                if (stat == "")
                {
                    ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = "未填写";
                }

                var count = DBStatistics.Count(p => p.Abo2 == stat);
                var percentage = (double)count / (double)allRegisters.Count();
                ws.Cells[string.Format("{0}{1}", "X", cellRowNumber)].Value = Math.Round(percentage, 4);
                cellRowNumber++;
            });
           

            // Same layout with values in Y and shares in Z.
            var abo3 = DBStatistics.Select(p => p.Abo3).Distinct().ToList();
            cellNumber = "Y";
            cellRowNumber = 27;
            abo3.ForEach(stat =>
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = stat;
                if (stat == "")
                {
                    ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = "未填写";
                }


                var count = DBStatistics.Count(p => p.Abo3 == stat);
                var percentage = (double)count / (double)allRegisters.Count();
                ws.Cells[string.Format("{0}{1}", "Z", cellRowNumber)].Value = Math.Round(percentage, 4);
                cellRowNumber++;
            });
            // The RH1–RH3 blocks repeat the Abo layout starting at row 32. They use U/V, W/X and
            // Y/Z in the same order.
            var rH1 = DBStatistics.Select(p => p.RH1).Distinct().ToList();
            cellNumber = "U";
            cellRowNumber = 32;
            rH1.ForEach(stat =>
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = stat;

                if (stat == "")
                {
                    ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = "未填写";
                }


                var count = DBStatistics.Count(p => p.RH1 == stat);
                var percentage = (double)count / (double)allRegisters.Count();
                ws.Cells[string.Format("{0}{1}", "V", cellRowNumber)].Value = Math.Round(percentage, 4);
                cellRowNumber++;
            });
            var rH2 = DBStatistics.Select(p => p.RH2).Distinct().ToList();
            cellNumber = "W";
            cellRowNumber = 32;
            rH2.ForEach(stat =>
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = stat;

                if (stat == "")
                {
                    ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = "未填写";
                }


                var count = DBStatistics.Count(p => p.RH2 == stat);
                var percentage = (double)count / (double)allRegisters.Count();
                ws.Cells[string.Format("{0}{1}", "X", cellRowNumber)].Value = Math.Round(percentage, 4);
                cellRowNumber++;
            });

            var rH3 = DBStatistics.Select(p => p.RH3).Distinct().ToList();
            cellNumber = "Y";
            cellRowNumber = 32;
            rH3.ForEach(stat =>
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = stat;
                if (stat == "")
                {
                    ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = "未填写";
                }


                var count = DBStatistics.Count(p => p.RH3 == stat);
                var percentage = (double)count / (double)allRegisters.Count();
                ws.Cells[string.Format("{0}{1}", "Z", cellRowNumber)].Value = Math.Round(percentage, 4);
                cellRowNumber++;
            });


            // Both strings are captured by the lambdas below and build up across a whole block.
            // They must be cleared between blocks, which the resets after each block do.
            string displayValue = "";
            string standValue = "";
            List<int> labs;
            List<Resultspercentage> stats_temp;
            // This subset covers registrations of projects 1, 2 and 4, and its statistics rows are
            // the base for the three KangTiFilter cells. Their count goes into AH24 and is also
            // the denominator there.
            labs = (from p in allRegisters
                    where p.ProjectId == 1 || p.ProjectId == 2 || p.ProjectId == 4
                    select p.Id).ToList();
            stats_temp = DBStatistics.Where(p => labs.Contains(p.QcDistributionRegisterId)).ToList();

            ws.Cells["AH24"].Value = labs.Count;

            // Each KangTiFilter block builds one text cell. Every distinct value adds "value pct%;
            // ", while an empty value adds "pct% 未填写; ". For example, three rows with "X" and one
            // empty row, out of 4 labs, give "X 75%; 25% 未填写".
            cellNumber = "AD";
            cellRowNumber = 26;
            (from p in stats_temp
             select p.KangTiFilter1
                ).Distinct().ToList().ForEach(stat =>
                {
                    var count = stats_temp.Count(p => p.KangTiFilter1 == stat);
                    var percentage = (double)count / (double)labs.Count;
                    var percentage_string = string.Format("{0}%", Math.Round(percentage * 100, 2));
                    var isUsual = stat == "" ? "未填写" : stat;
                    if (isUsual == "未填写")
                    {
                        displayValue += string.Format("{0} {1}; ", percentage_string, isUsual);
                    }
                    else
                    {
                        displayValue += string.Format("{0} {1}; ", isUsual, percentage_string);
                    }
                });

            // standValue is still empty in the filter blocks, so the prefix adds nothing.
            // Substring drops the trailing "; " left by the last entry.
            displayValue = standValue + displayValue;
            if (!string.IsNullOrEmpty(displayValue))
            {
                displayValue = displayValue.Substring(0, displayValue.Length - 2);
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue + displayValue;
            }

            standValue = "";
            displayValue = "";

            // Same text building for KangTiFilter2 into AG26.
            cellNumber = "AG";
            cellRowNumber = 26;
            (from p in stats_temp
             select p.KangTiFilter2
               ).Distinct().ToList().ForEach(stat =>
               {
                   var count = stats_temp.Count(p => p.KangTiFilter2 == stat);
                   var percentage = (double)count / (double)labs.Count;
                   var percentage_string = string.Format("{0}%", Math.Round(percentage * 100, 2));
                   var isUsual = stat == "" ? "未填写" : stat;
                   if (isUsual == "未填写")
                   {
                       displayValue += string.Format("{0} {1}; ", percentage_string, isUsual);
                   }
                   else
                   {
                       displayValue += string.Format("{0} {1}; ", isUsual, percentage_string);
                   }
               });

            displayValue = standValue + displayValue;
            if (!string.IsNullOrEmpty(displayValue))
            {
                displayValue = displayValue.Substring(0, displayValue.Length - 2);
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue + displayValue;
            }

            standValue = "";
            displayValue = "";
            // Same text building for KangTiFilter3 into AJ26.
            cellNumber = "AJ";
            cellRowNumber = 26;
            (from p in stats_temp
             select p.KangTiFilter3
               ).Distinct().ToList().ForEach(stat =>
               {
                   var count = stats_temp.Count(p => p.KangTiFilter3 == stat);
                   var percentage = (double)count / (double)labs.Count;
                   var percentage_string = string.Format("{0}%", Math.Round(percentage * 100, 2));
                   var isUsual = stat == "" ? "未填写" : stat;
                   if (isUsual == "未填写")
                   {
                       displayValue += string.Format("{0} {1}; ", percentage_string, isUsual);
                   }
                   else
                   {
                       displayValue += string.Format("{0} {1}; ", isUsual, percentage_string);
                   }
               });

            displayValue = standValue + displayValue;
            if (!string.IsNullOrEmpty(displayValue))
            {
                displayValue = displayValue.Substring(0, displayValue.Length - 2);
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue + displayValue;
            }


            standValue = "";
            displayValue = "";
            // The identity cells use only project 1 registrations. Their count goes into AK24 and
            // becomes the denominator for the next three cells.
            labs = (from p in allRegisters
                    where p.ProjectId == 1
                    select p.Id).ToList();

            stats_temp = DBStatistics.Where(p => labs.Contains(p.QcDistributionRegisterId)).ToList();

            ws.Cells["AK24"].Value = labs.Count;

            // The value that equals Identity1's StandValue is held apart in standValue and put
            // first. standValue is assigned rather than appended, so only one such entry exists.
            // For example, a standard "X" at 3/4 and "Y" at 1/4 give "X 75%; Y 25%".
            cellNumber = "AD";
            cellRowNumber = 29;
            (from p in stats_temp
             select p.KangTiIdentity1
               ).Distinct().ToList().ForEach(stat =>
               {
                   var count = stats_temp.Count(p => p.KangTiIdentity1 == stat);
                   var percentage = (double)count / (double)labs.Count;
                   var percentage_string = string.Format("{0}%", Math.Round(percentage * 100, 2));
                   var isUsual = stat == "" ? "未填写" : stat;
                   if (Identity1["StandValue"].ToString() == stat)
                   {
                       standValue = string.Format("{0} {1}; ", isUsual, percentage_string);
                   }
                   else
                   {
                       if (isUsual == "未填写")
                       {
                           displayValue += string.Format("{0} {1}; ", percentage_string, isUsual);
                       }
                       else
                       {
                           displayValue += string.Format("{0} {1}; ", isUsual, percentage_string);
                       }
                   }
               });
            // The cell is written only when something was collected. Only displayValue is trimmed,
            // so a standValue written alone keeps its trailing "; ".
            if (!string.IsNullOrEmpty(displayValue) || !string.IsNullOrEmpty(standValue))
            {
                if (!string.IsNullOrEmpty(displayValue))
                {
                    displayValue = displayValue.Substring(0, displayValue.Length - 2);

                }
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue + displayValue;
            }

            standValue = "";
            displayValue = "";
            cellNumber = "AG";
            cellRowNumber = 29;
            (from p in stats_temp
             select p.KangTiIdentity2
               ).Distinct().ToList().ForEach(stat =>
               {
                   // Same grouping for KangTiIdentity2 against Identity2's StandValue.
                   var count = stats_temp.Count(p => p.KangTiIdentity2 == stat);
                   var percentage = (double)count / (double)labs.Count;
                   var percentage_string = string.Format("{0}%", Math.Round(percentage * 100, 2));
                   var isUsual = stat == "" ? "未填写" : stat;
                   if (Identity2["StandValue"].ToString() == stat)
                   {
                       standValue = string.Format("{0} {1}; ", isUsual, percentage_string);
                   }
                   else
                   {
                       if (isUsual == "未填写")
                       {
                           displayValue += string.Format("{0} {1}; ", percentage_string, isUsual);
                       }
                       else
                       {
                           displayValue += string.Format("{0} {1}; ", isUsual, percentage_string);
                       }
                   }
               });

            // This block always writes the cell; when nothing was collected it receives the empty
            // standValue.
            if (!string.IsNullOrEmpty(displayValue))
            {
                displayValue = displayValue.Substring(0, displayValue.Length - 2);
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue + displayValue;
            }
            else
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue;
            }

            standValue = "";
            displayValue = "";
            cellNumber = "AJ";
            cellRowNumber = 29;
            (from p in stats_temp
             select p.KangTiIdentity3
               ).Distinct().ToList().ForEach(stat =>
               {
                   // Same grouping for KangTiIdentity3 against Identity3's StandValue, into AJ29.
                   var count = stats_temp.Count(p => p.KangTiIdentity3 == stat);
                   var percentage = (double)count / (double)labs.Count;
                   var percentage_string = string.Format("{0}%", Math.Round(percentage * 100, 2));
                   var isUsual = stat == "" ? "未填写" : stat;
                   if (Identity3["StandValue"].ToString() == stat)
                   {
                       standValue = string.Format("{0} {1}; ", isUsual, percentage_string);
                   }
                   else
                   {
                       if (isUsual == "未填写")
                       {
                           displayValue += string.Format("{0} {1}; ", percentage_string, isUsual);
                       }
                       else
                       {
                           displayValue += string.Format("{0} {1}; ", isUsual, percentage_string);
                       }
                   }
               });

            if (!string.IsNullOrEmpty(displayValue))
            {
                displayValue = displayValue.Substring(0, displayValue.Length - 2);
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue + displayValue;
            }
            else
            {
                ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = standValue;
            }

            standValue = "";
            displayValue = "";


            // The JiaoChaPeiXing blocks use projects 1 and 2. Their count goes into AQ24 and
            // serves as the denominator for every share down to row 32.
            labs = (from p in allRegisters
                    where p.ProjectId == 1 || p.ProjectId == 2
                    select p.Id).ToList();

            stats_temp = DBStatistics.Where(p => labs.Contains(p.QcDistributionRegisterId)).ToList();

            ws.Cells["AQ24"].Value = labs.Count;

            // Each distinct value gets its own row, like the Abo blocks, but the share is over the
            // project subset. Suffix W starts at row 26, Y at row 29 and Z at row 32. Index 1, 2
            // and 3 map to the AO/AP, AQ/AR and AS/AT column pairs.
            cellNumber = "AO";
            cellRowNumber = 26;
            (from p in stats_temp
             select p.JiaoChaPeiXing1W
                   ).Distinct().ToList().ForEach(stat =>
                   {
                       displayValue = stat;
                       // Values for which IsNullOrEmpty returns true are labelled "未填写"; the count
                       // still matches on the raw value.
                       if (stat.IsNullOrEmpty())
                       {
                           displayValue = "未填写";
                       }

                       ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                       var count = stats_temp.Count(p => p.JiaoChaPeiXing1W == stat);
                       var percentage = (double)count / (double)labs.Count;

                       ws.Cells[string.Format("{0}{1}", "AP", cellRowNumber)].Value = Math.Round(percentage, 4);
                       cellRowNumber++;
                   });

            // JiaoChaPeiXing2W into AQ and AR, from row 26.
            cellNumber = "AQ";
            cellRowNumber = 26;
            (from p in stats_temp
             select p.JiaoChaPeiXing2W
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing2W == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AR", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            // JiaoChaPeiXing3W into AS and AT, from row 26.
            cellNumber = "AS";
            cellRowNumber = 26;
            (from p in stats_temp
             select p.JiaoChaPeiXing3W
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }
                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing3W == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AT", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            // The Y suffix set starts at row 29 and uses the same column pairs.
            cellNumber = "AO";
            cellRowNumber = 29;
            (from p in stats_temp
             select p.JiaoChaPeiXing1Y
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing1Y == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AP", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            cellNumber = "AQ";
            cellRowNumber = 29;
            (from p in stats_temp
             select p.JiaoChaPeiXing2Y
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing2Y == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AR", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            cellNumber = "AS";
            cellRowNumber = 29;
            (from p in stats_temp
             select p.JiaoChaPeiXing3Y
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing3Y == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AT", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            // The Z suffix set starts at row 32 and uses the same column pairs.
            cellNumber = "AO";
            cellRowNumber = 32;
            (from p in stats_temp
             select p.JiaoChaPeiXing1Z
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing1Z == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AP", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            cellNumber = "AQ";
            cellRowNumber = 32;
            (from p in stats_temp
             select p.JiaoChaPeiXing2Z
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing2Z == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AR", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            cellNumber = "AS";
            cellRowNumber = 32;
            (from p in stats_temp
             select p.JiaoChaPeiXing3Z
               ).Distinct().ToList().ForEach(stat =>
               {
                   displayValue = stat;
                   if (stat.IsNullOrEmpty())
                   {
                       displayValue = "未填写";
                   }

                   ws.Cells[string.Format("{0}{1}", cellNumber, cellRowNumber)].Value = displayValue;

                   var count = stats_temp.Count(p => p.JiaoChaPeiXing3Z == stat);
                   var percentage = (double)count / (double)labs.Count;

                   ws.Cells[string.Format("{0}{1}", "AT", cellRowNumber)].Value = Math.Round(percentage, 4);
                   cellRowNumber++;
               });

            //CALCULATE Z Bias VALUE
            var Zcalc = new ZService(regInfo.ProjectId, this);
            // ZValueScore is read from DBStatistics only after this call, which receives the same
            // list, so the call must stay ahead of the lookup.
            Zcalc.CalcZ_Value(allRegisters, DBStatistics);
            // Picks the statistics row belonging to this registration and rounds its Z value to 2
            // places.
            var statInfo1 = DBStatistics.FirstOrDefault(p => p.QcDistributionRegisterId == regInfo.Id);
            double zValue = Math.Round(statInfo1.ZValueScore, 2);
            ws.Cells["L32"].Value = zValue;
            // Ratings by threshold: 2.0 or below gives "满意", below 3 (for example 2.5) gives
            // "有待改进", and 3.0 or above gives "不满意".
            if (zValue <= 2)
            {
                ws.Cells["B27"].Value = "您实验室本次血型室间质控结果 满意";
            }
            else if (zValue < 3)
            {
                ws.Cells["B27"].Value = "您实验室本次血型室间质控结果 有待改进";
            }
            else
            {
                ws.Cells["B27"].Value = "您实验室本次血型室间质控结果 不满意";
            }

            // Here the subset is registrations sharing this registration's project.
            labs = (from p in allRegisters
                    where p.ProjectId == regInfo.ProjectId
                    select p.Id).ToList();

            stats_temp = DBStatistics.Where(p => labs.Contains(p.QcDistributionRegisterId)).ToList();

            // Counts the rows for each SatisfiedScore value 0, 1 and 2. Each share is over the
            // subset and rounded to 2 places, so 5 of 20 gives 0.25 in K34.
            double score_0 = stats_temp.Count(p => p.SatisfiedScore == 0);
            double score_1 = stats_temp.Count(p => p.SatisfiedScore == 1);
            double score_2 = stats_temp.Count(p => p.SatisfiedScore == 2);

            ws.Cells["K34"].Value = Math.Round(score_0 / (double)labs.Count, 2);
            ws.Cells["K35"].Value = Math.Round(score_1 / (double)labs.Count, 2);
            ws.Cells["K36"].Value = Math.Round(score_2 / (double)labs.Count, 2);

            // Projects 3 and 4 remove 15 columns starting at index 37, counting from zero, which
            // is AL through AZ. That covers the AP–AU block and the page is fitted 4 wide. Other
            // projects keep all columns and fit 5 wide.
            if (regInfo.ProjectId == 3 || regInfo.ProjectId == 4)
            {
                ws.Columns.Remove(37, 15);
                ws.PrintOptions.FitWorksheetWidthToPages = 4;
                ws.PrintOptions.FitToPage = true;

            }
            else
            {
                ws.PrintOptions.FitWorksheetWidthToPages = 5;
            }

            // Nothing is saved here; the caller gets the filled workbook and decides how to write
            // it out.
            return ef;
        }

        public void CalcScore(QCDistributionRegisterInfo regInfo)
        {

        }

        /// <summary>
        /// Does not transmit anything itself. It stores an EmileInfo record through AccountService
        /// with the local current time. The template's Name becomes Title, its Id becomes Type, and
        /// its Title becomes Explain.
        /// </summary>
        public void SendMail(Menus ent, string recipient, string body)
        {
            EmileInfo ei = new EmileInfo();
            ei.Boody = body;
            ei.EmileName = recipient;
            ei.Title = ent.Name;
            ei.Type = ent.Id;
            ei.Explain = ent.Title;
            ei.SendOutDatetime = DateTime.Now;
            _accountService.InsertEmileInfo(ei);
        }

        /// <summary>
        /// 单条应急发送质控信息
        /// </summary>
        /// <param name="labInfo"></param>
        /// <param name="regInfo"></param>
        public void SendMail(UserRequestInfo labInfo, QCDistributionRegisterInfo regInfo, int mailTemplateId)
        {
            // Loads the mail template by id; StringOperation.StringContents fills its Contents
            // with the lab and registration data to form the body.
            Menus ent = _accountService.GetMenu(mailTemplateId);
            StringOperation strProcessor = new StringOperation();
            var body = strProcessor.StringContents(labInfo, regInfo, ent.Contents);
            var recipient = "";
            if (strProcessor.Contains(ent.Url, "管理员"))
            {
                recipient = "admin@qc-center.example";
            }
            if (strProcessor.Contains(ent.Url, "操作人"))
            {
                recipient = labInfo.OperatorEmail;
            }
            if (strProcessor.Contains(ent.Url, "负责人"))
            {
                recipient = labInfo.ManagerEmail;

            }
            SendMail(ent, recipient, body);

        }
        /// <summary>
        /// 单条应急发送质控信息
        /// </summary>
        /// <param name="LabId"></param>
        /// <param name="mailTemplateId"></param>
        public void SendMail(int LabId, int mailTemplateId)
        {

            SendMail(_accountService.GetAllUserRequestInfoQueryable().FirstOrDefault(p => p.Id == LabId), null, mailTemplateId);
        }

        /// <summary>
        /// Unfiltered approvals; callers narrow the query.
        /// </summary>
        public IQueryable<ApprovalInfo> GetApprovals()
        {
            return _approvalInfos.Table;
        }
        /// <summary>
        /// Id 0 means not yet stored and leads to an insert; any other Id, including a negative
        /// one, goes to Update.
        /// </summary>
        public void SaveApproval(ApprovalInfo entity)
        {
            if (entity.Id == 0)
                _approvalInfos.Insert(entity);
            else
                _approvalInfos.Update(entity);
        }
        /// <summary>
        /// Entities with Id 0 or below are ignored without error.
        /// </summary>
        public void DeleteApproval(ApprovalInfo entity)
        {
            if (entity.Id > 0)
                _approvalInfos.Delete(entity);
        }

        /// <summary>
        /// Unfiltered standard answers; callers narrow the query.
        /// </summary>
        public IQueryable<StandAnswerInfo> GetStandAnswers()
        {
            return _standAnswerInfo.Table;
        }

        /// <summary>
        /// Unfiltered rounds; GetReportImage picks one by id.
        /// </summary>
        public IQueryable<QCDistribution> GetQcDistributions()
        {
            return _qcDistributions.Table;
        }

        /// <summary>
        /// Same insert-or-update rule as SaveApproval, decided by Id 0.
        /// </summary>
        public void SaveQcDistribution(QCDistribution qcDistribution)
        {
            if (qcDistribution.Id == 0)
                _qcDistributions.Insert(qcDistribution);
            else
                _qcDistributions.Update(qcDistribution);
        }

        public QCDistribution GetQcDistribution(int id)
        {
            // Primary key lookup through the repository.
            return _qcDistributions.GetById(id);

        }


        /// <summary>
        /// Child registrations are deleted before the round itself. Those never stored (Id 0 or
        /// below) are only taken out of the collection.
        /// </summary>
        public void DeleteQcDistribution(QCDistribution qcDistribution)
        {
            // For Id 0 or below the method does nothing at all, not even clearing the collection.
            // ToList snapshots the registrations, so the loop does not enumerate the collection
            // that is cleared afterwards. Each child goes through DeleteQcDistributionRegister,
            // which skips children with Id 0 or below.
            if (qcDistribution.Id > 0)
            {
                if (qcDistribution.QCDistributionRegisters != null && qcDistribution.QCDistributionRegisters.Count > 0)
                {
                    qcDistribution.QCDistributionRegisters.ToList().ForEach(x =>
                    {
                        DeleteQcDistributionRegister(x);
                    });
                }
                qcDistribution.QCDistributionRegisters?.Clear();
                _qcDistributions.Delete(qcDistribution);
            }
        }

        /// <summary>
        /// ExportPDF and GetNextOneQCDistRegInfo both filter this by round.
        /// </summary>
        public IQueryable<QCDistributionRegisterInfo> GetQcDistributionRegisters()
        {
            return _qcDistributionRegisters.Table;
        }
        public QCDistributionRegisterInfo GetQcDistributionRegister(int Id)
        {
            return _qcDistributionRegisters.GetById(Id);
        }
        /// <summary>
        /// Logs the AnswerJSON before saving; Id 0 inserts and any other Id updates.
        /// </summary>
        public void SaveQcDistributionRegister(QCDistributionRegisterInfo qcDistributionRegister)
        {
            LogHelper.Debug("准备保存对象:" + qcDistributionRegister.AnswerJSON);
            if (qcDistributionRegister.Id == 0)
                _qcDistributionRegisters.Insert(qcDistributionRegister);
            else
                _qcDistributionRegisters.Update(qcDistributionRegister);
        }

        /// <summary>
        /// Registrations of the same round are sorted by lab code. The method returns the one after
        /// the given registration, or the same one when it is last. For example, with 3 entries,
        /// index 2 returns index 2. If the given Id is not in the list, FindIndex gives -1 and
        /// index 0 is returned.
        /// </summary>
        public QCDistributionRegisterInfo GetNextOneQCDistRegInfo(QCDistributionRegisterInfo prevRegInfo)
        {
            var regInfos = GetQcDistributionRegisters().Where(p => p.QCDistributionId == prevRegInfo.QCDistributionId).OrderBy(p => p.LabInfo.LabCode).ToList();
            var currentIdx = regInfos.FindIndex(p => p.Id == prevRegInfo.Id);
            if (currentIdx >= regInfos.Count - 1)
            {
                return regInfos[currentIdx];
            }
            else
            {
                return regInfos[currentIdx + 1];
            }



        }
        /// <summary>
        /// Only stored registrations, with Id above 0, are deleted; others are ignored.
        /// </summary>
        public void DeleteQcDistributionRegister(QCDistributionRegisterInfo qcDistributionRegister)
        {
            if (qcDistributionRegister.Id > 0)
                _qcDistributionRegisters.Delete(qcDistributionRegister);
        }

        /// <summary>
        /// 获取报表的图像文件
        /// </summary>
        /// <param name="rdlcFile"></param>
        /// <param name="labInfoId"></param>
        /// <param name="qcDistInfoId"></param>
        /// <returns>返回图片文件的路径</returns>
        public string GetReportImage(string rdlcFile, int labInfoId, int qcDistInfoId)
        {
            var labInfo = _accountService.GetUserRequestInfoQueryable().FirstOrDefault(p => p.Id == labInfoId);
            var qcDistribution = GetQcDistributions().FirstOrDefault(p => p.Id == qcDistInfoId);
            var registerInfo = GetQcDistributionRegisters().FirstOrDefault(p => p.QCDistributionId == qcDistInfoId && p.LabId == labInfoId);


            EMFPrinter printer = new EMFPrinter(rdlcFile, Consts.Instance.EMFWidth(), Consts.Instance.EMFHeight(), Consts.Instance.EMFTop(), Consts.Instance.EMFLeft(), Consts.Instance.EMFBottom(), Consts.Instance.EMFRight());

            DataTable dtMain = new DataTable();
            dtMain.Columns.Add("ManagerName");
            dtMain.Columns.Add("ManagerTelephone");
            dtMain.Columns.Add("CompanyName");
            dtMain.Columns.Add("Address");
            dtMain.Columns.Add("PostCode");
            dtMain.Columns.Add("LabCode");
            dtMain.Columns.Add("ProjectName");

            DataRow drMain = dtMain.NewRow();
            drMain["ManagerName"] = labInfo.ManagerName;
            drMain["ManagerTelephone"] = labInfo.ManagerPhone;
            drMain["CompanyName"] = labInfo.CompanyName;
            drMain["Address"] = labInfo.Address;
            drMain["PostCode"] = labInfo.PostCode;
            drMain["LabCode"] = labInfo.LabCode;
            drMain["ProjectName"] = registerInfo.ProjectId;
            dtMain.Rows.Add(drMain);
            printer.AddDataSource("DataSet1", dtMain);

            // The printed bytes are wrapped in a MemoryStream so they can be loaded as a Metafile
            // below; that stream must stay open until the Metafile is disposed.
            System.IO.Stream stream = new MemoryStream(
               printer.Print(
               EMFPrinter.PrintType.PdfFile));
            if (stream == null)
            {
                return "";
            }
            var rdlcFileInfo = new FileInfo(rdlcFile);
            // The output goes into a "files" folder under the parent of the base directory. The
            // name is the RDLC file name, the lab id and the round id, so "r.rdlc" with lab 5 and
            // round 9 gives "r.rdlc_5_9.jpeg".
            var tempJpegFile = Path.Combine(Directory.GetParent(AssemblyHelper.GetBaseDirectory()).FullName, "files",
                string.Format("{2}_{0}_{1}.jpeg",
                    labInfoId,
                    qcDistInfoId,
                    rdlcFileInfo.Name));

            int PrintWidth = Consts.Instance.PrintWidth();
            int PrintHeight = Consts.Instance.PrintHeight();
            Metafile mf = new Metafile(stream);

            Graphics g;
            // The bitmap matches the configured print size. The border lines are drawn first and
            // the metafile is then drawn over the whole area, so the report image covers the
            // border wherever it is not transparent.
            Bitmap bmp = new Bitmap(PrintWidth, PrintHeight);
            g = Graphics.FromImage(bmp);

            g.DrawLines(System.Drawing.Pens.Black, new Point[]
                    {
                        new Point(2,2),
                        new Point(2,PrintHeight-2),
                        new Point(PrintWidth-2,PrintHeight-2),
                        new Point(PrintWidth-2,2)
                    });
            g.DrawImage(mf, 0, 0, PrintWidth, PrintHeight);





            bmp.Save(tempJpegFile);
            // Disposal runs in dependency order: the Graphics before its Bitmap, and the Metafile
            // before the stream it was built from. After that the printer is released and the file
            // path is returned.
            g.Dispose();
            bmp.Dispose();
            mf.Dispose();
            stream.Dispose();

            printer.Dispose();
            return tempJpegFile;
        }
    }
}
