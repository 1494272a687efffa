/*
 * Grades quality-control answer sheets from registered labs against a distribution's reference
 * sheet and saves one result row per lab. Calculation resolves QCService and loads the
 * distribution, its approval rows and any stored results. It then visits the registers in
 * ascending LabCode order. For each one it resets the scores, converts both the lab's sheet and
 * the reference sheet with SetValue, and adds the matching approval score for every field that
 * differs. SetValue sends graded fields through ScoreInfo and fills the descriptive text fields
 * through GetValue, which builds strings from the sheet's checkbox and free-text parts. The class
 * holds no fields, so each call works only on its arguments and the resolved service.
 */
using Newtonsoft.Json;
using PalGain.Core;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using BatchService.Framework.Utility;
using System.Linq;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// The class has no fields, so nothing carries over between calls. Calculation is the only
    /// method here that writes to storage. SetValue and GetValue just fill or build values in
    /// memory from an answer sheet.
    /// </summary>
    public class CountModel
    {
        /// <summary>
        /// Scores every registered lab of distribution QCid against the reference answer in
        /// qc.AnswerJSON and stores one Resultspercentage per lab that has answered.
        /// </summary>
        public void Calculation(int QCid)
        {
            // The service comes from the PalGainEngine container on every call. Every read and
            // every save below goes through this one instance.
            QCService service = PalGainEngine.Instance.Resolve<QCService>();

            // Only the first distribution whose Id equals QCid is used, and qc is null when none
            // matches. Its AnswerJSON is the reference sheet and its QCDistributionRegisters are
            // the labs to grade.
            var qc = service.GetQcDistributions().FirstOrDefault(p => p.Id == QCid);
            // Nothing is scored or saved when the distribution id is unknown or no lab has
            // registered.
            if (qc != null && qc.QCDistributionRegisters.Count > 0)
            {
                //基准答案
                AnswerInfoViewModel standmodel = JsonHelper.JsonDeserialize<AnswerInfoViewModel>(qc.AnswerJSON);
                // approvals stays a deferred query and is enumerated again by every FirstOrDefault
                // below. Every (FieldName, FieldPatient) pair used here needs a row, and the first
                // match wins when there are duplicates. A missing row throws at .Score. That stops
                // the loop, so labs after the current one are not saved, while labs already saved
                // stay saved.
                var approvals = service.GetApprovals().Where(p => p.QCDistributionID == QCid);
                //1.获取所有的得分项
                //2.对答案
                //3.计算，保存
                qc.QCDistributionRegisters.OrderBy(p => p.LabInfo.LabCode).ToList().ForEach(info =>
                {
                   // There is one result row per (distribution, register) pair. The first match is
                   // reused, so a rerun updates the row instead of adding a second one.
                   Resultspercentage result= service.GetResultSpercentages().FirstOrDefault(p => p.QCDistributionId == QCid && p.QcDistributionRegisterId == info.Id);
                    // When no stored row matches, a fresh object takes its place. The save step at
                    // the end sends it to AddResultspercentage only while its Id is not above 0.
                    if (result == null)
                    {
                        // The new row gets its distribution and register ids a few lines below. A
                        // later run finds it again by those two ids and updates it.
                        result = new Resultspercentage();
                    }
                    // standresult is never saved. It only holds the reference sheet in the
                    // converted form, and it is filled again for each lab from the same
                    // standmodel.
                    Resultspercentage standresult = new Resultspercentage();

                    // The scores are reset before any deduction is added. An already stored result
                    // is reloaded and then added to with +=, so without the reset a second run
                    // would stack the new deductions on top of the previous totals.
                    result.ABO_Score = 0;
                    result.RH_Score = 0;
                    result.KangtiIdentity_Score = 0;
                    result.KangtiFilter_Score = 0;
                    result.JiaoChaPeiXing_Score = 0;

                    // The keys are written before the answer check, so a stored row and a new row
                    // carry the same ids. These are the ids the lookup above matches on when the
                    // calculation runs again.
                    result.QCDistributionId = QCid;
                    result.QcDistributionRegisterId = info.Id;
                    // A lab with no submitted answer gets nothing saved. Any result already stored
                    // for it keeps its old scores and text.
                    if (info.AnswerJSON != null)
                    {
                        // The lab's sheet is parsed the same way as the reference sheet above.
                        // Both therefore reach SetValue as the same view-model type.
                        AnswerInfoViewModel model = JsonHelper.JsonDeserialize<AnswerInfoViewModel>(info.AnswerJSON);
                        //把每个人的答案统一
                        SetValue(result, model);
                        // The reference goes through the same SetValue conversion as the lab's
                        // answer, so the != checks below compare values in the same form.
                        SetValue(standresult, standmodel);


                        #region 计算-ABO/RH

                        // Each mismatch adds that field's approval score. The *_Score fields hold
                        // deductions, so 0 means every answer in that group matched.
                        if (result.Abo1 != standresult.Abo1)
                        {
                            // FieldName follows the middle number of the sheet property that
                            // SetValue reads (Result_11_n for ABO) and FieldPatient follows n. For
                            // example, if Abo1 differs and the ("11","1") approval has Score 5,
                            // ABO_Score goes from 0 to 5.
                            result.ABO_Score += approvals.FirstOrDefault(p => p.FieldName == "11" && p.FieldPatient == "1").Score;
                        }
                        // Patients 2 and 3 repeat the same test with FieldPatient "2" and "3". If
                        // all three ABO answers differ with scores 5, 5 and 4, ABO_Score ends at
                        // 14.
                        if (result.Abo2 != standresult.Abo2)
                        {
                            result.ABO_Score += approvals.FirstOrDefault(p => p.FieldName == "11" && p.FieldPatient == "2").Score;
                        }
                        if (result.Abo3 != standresult.Abo3)
                        {
                            result.ABO_Score += approvals.FirstOrDefault(p => p.FieldName == "11" && p.FieldPatient == "3").Score;
                        }

                        // RH uses FieldName "12", matching Result_12_n in SetValue. Its total
                        // builds up in RH_Score separately from ABO_Score.
                        if (result.RH1 != standresult.RH1)
                        {
                            result.RH_Score += approvals.FirstOrDefault(p => p.FieldName == "12" && p.FieldPatient == "1").Score;
                        }
                        if (result.RH2 != standresult.RH2)
                        {
                            result.RH_Score += approvals.FirstOrDefault(p => p.FieldName == "12" && p.FieldPatient == "2").Score;
                        }
                        if (result.RH3 != standresult.RH3)
                        {
                            result.RH_Score += approvals.FirstOrDefault(p => p.FieldName == "12" && p.FieldPatient == "3").Score;
                        }
                        #endregion

                        #region 计算-抗体筛查/鉴定及鉴定建议

                        // These hold the screening deduction per patient. They stay 0 when the
                        // screen matches, and the identification blocks below read them to decide
                        // whether to score.
                        double identify_1_FilterScore = 0;//鉴定建议：1
                        double identify_2_FilterScore = 0;//鉴定建议：2
                        double identify_3_FilterScore = 0;//鉴定建议：3

                        //filter
                        if (result.KangTiFilter1 != standresult.KangTiFilter1)
                        {
                            // This is a plain assignment, not +=, because each variable holds one
                            // patient's screening deduction. KangtiFilter_Score is what holds the
                            // sum across patients.
                            identify_1_FilterScore = approvals.FirstOrDefault(p => p.FieldName == "21" && p.FieldPatient == "1").Score;
                           // For example, if patients 1 and 3 screen wrong with scores 4 and 6,
                           // KangtiFilter_Score becomes 10. identify_1 and identify_3 then hold 4
                           // and 6, which skips identification scoring for those two patients.
                           result.KangtiFilter_Score += identify_1_FilterScore;
                        }
                        if (result.KangTiFilter2 != standresult.KangTiFilter2)
                        {
                            // The screening key is FieldName "21", which matches Result_21_n in
                            // SetValue. Patient 2 sets only its own variable.
                            identify_2_FilterScore = approvals.FirstOrDefault(p => p.FieldName == "21" && p.FieldPatient == "2").Score;
                            result.KangtiFilter_Score += identify_2_FilterScore;
                        }
                        if (result.KangTiFilter3 != standresult.KangTiFilter3)
                        {
                            identify_3_FilterScore = approvals.FirstOrDefault(p => p.FieldName == "21" && p.FieldPatient == "3").Score;
                           result.KangtiFilter_Score += identify_3_FilterScore;
                        }

                        //identity
                        double score = 0;
                        // This lookup runs even when identification is not scored for the patient,
                        // so a "22" row must exist for each of patients 1 to 3.
                        double identityScore1 = approvals.FirstOrDefault(p => p.FieldName == "22" && p.FieldPatient == "1").Score;
                        // Identification is marked down only when no screening deduction was taken
                        // for the same patient, so one wrong patient is not charged twice. The
                        // gate tests the deducted amount, not the mismatch itself. A wrong screen
                        // whose approval score is 0 still lets identification be marked down.
                        if (identify_1_FilterScore == 0)
                        {
                            // Identification values are the strings that SetValue builds from
                            // Part5. They are empty when a sheet has no Part5, so two sheets that
                            // both lack it compare equal and cost nothing.
                            if (result.KangTiIdentity1 != standresult.KangTiIdentity1)
                            {
                           
                                //filter没有扣分但是鉴定错误，扣鉴定结果
                                //如果包含正确答案 则扣一半的分
                                if (result.KangTiIdentity1.Contains(standresult.KangTiIdentity1)|| result.KangTiIdentity1.IndexOf("UI")>=0)
                                {
                                    // The halving happens in double, so odd scores keep their
                                    // fraction. With identityScore1 = 5 the deduction is 2.5, and
                                    // with 6 it is 3.
                                    score = identityScore1 / 2;
                                    result.KangtiIdentity_Score += score;
                                }
                                else
                                {
                                    // The full deduction applies when the lab's text neither
                                    // contains the reference nor mentions "UI". For example,
                                    // reference "A" against lab answer "B" costs all of
                                    // identityScore1.
                                    score = identityScore1;
                                 result.KangtiIdentity_Score += score;
                                }
                            }
                        }
                        // score is only scratch space, set in both branches before it is added.
                        // Clearing it between patients keeps each block standalone.
                        score = 0;
                        // Patient 2 follows the same gate and the same half-or-full rule, using
                        // FieldPatient "2" and identify_2_FilterScore.
                        double identityScore2 = approvals.FirstOrDefault(p => p.FieldName == "22" && p.FieldPatient == "2").Score;
                        if (identify_2_FilterScore == 0)
                        {
                            if (result.KangTiIdentity2 != standresult.KangTiIdentity2)
                            {
                                if (result.KangTiIdentity2.Contains(standresult.KangTiIdentity2) || result.KangTiIdentity2.IndexOf("UI") >= 0)
                                {
                                    score = identityScore2 / 2;
                                    result.KangtiIdentity_Score += score;
                                }
                                else
                                {
                                    score = identityScore2;
                                   result.KangtiIdentity_Score += score;
                                }
                            }
                        }
                        score = 0;
                        // Patient 3 repeats the rule with FieldPatient "3". KangtiIdentity_Score
                        // therefore sums at most three deductions.
                        double identityScore3 = approvals.FirstOrDefault(p => p.FieldName == "22" && p.FieldPatient == "3").Score;
                        if (identify_3_FilterScore == 0)
                        {
                            if (result.KangTiIdentity3 != standresult.KangTiIdentity3)
                            {
                                if (result.KangTiIdentity3.Contains(standresult.KangTiIdentity3) || result.KangTiIdentity3.IndexOf("UI") >= 0)
                                {
                                    score = identityScore3 / 2;
                                    result.KangtiIdentity_Score += score;
                                }
                                else
                                {
                                    score = identityScore3;
                                  result.KangtiIdentity_Score += score;
                                }
                            }
                        }
                        #endregion

                        #region 计算-交叉配合
                        // For crossmatch, FieldName 31, 32 and 33 follow the patient number in the
                        // property name, and FieldPatient 1, 2 and 3 follow the W, Y and Z
                        // position.
                        if (result.JiaoChaPeiXing1W != standresult.JiaoChaPeiXing1W)
                        {
                            // For example, with ("31","1") scored 3, a differing JiaoChaPeiXing1W
                            // raises JiaoChaPeiXing_Score by 3. All nine crossmatch checks add
                            // into this one total.
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "31" && p.FieldPatient == "1").Score;
                        }
                        if (result.JiaoChaPeiXing1Y != standresult.JiaoChaPeiXing1Y)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "31" && p.FieldPatient == "2").Score;
                        }
                        if (result.JiaoChaPeiXing1Z != standresult.JiaoChaPeiXing1Z)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "31" && p.FieldPatient == "3").Score;
                        }

                        // The second patient's W, Y and Z values use FieldName "32" with
                        // FieldPatient 1 to 3.
                        if (result.JiaoChaPeiXing2W != standresult.JiaoChaPeiXing2W)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "32" && p.FieldPatient == "1").Score;
                        }
                        if (result.JiaoChaPeiXing2Y != standresult.JiaoChaPeiXing2Y)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "32" && p.FieldPatient == "2").Score;
                        }
                        if (result.JiaoChaPeiXing2Z != standresult.JiaoChaPeiXing2Z)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "32" && p.FieldPatient == "3").Score;
                        }

                        // The third patient's values use FieldName "33". Nine approval rows in
                        // total, "31" to "33" by "1" to "3", are looked up whenever their fields
                        // differ.
                        if (result.JiaoChaPeiXing3W != standresult.JiaoChaPeiXing3W)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "33" && p.FieldPatient == "1").Score;
                        }
                        if (result.JiaoChaPeiXing3Y != standresult.JiaoChaPeiXing3Y)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "33" && p.FieldPatient == "2").Score;
                        }
                        if (result.JiaoChaPeiXing3Z != standresult.JiaoChaPeiXing3Z)
                        {
                            result.JiaoChaPeiXing_Score += approvals.FirstOrDefault(p => p.FieldName == "33" && p.FieldPatient == "3").Score;
                        }
                        #endregion

                        // Id > 0 is taken as the sign that the row came from the lookup above.
                        // Otherwise the row is added as new.
                        if (result.Id > 0)
                        {
                            // A reloaded row is written back in place with the recalculated totals
                            // and the refreshed text fields from SetValue.
                            service.UpdateResultspercentage(result);
                        }
                        else
                        {
                            // This path is taken for rows created above and also for any stored
                            // row whose Id is 0 or less.
                            service.AddResultspercentage(result);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// This fills result from one answer sheet. Null parts leave their fields untouched, so on a
        /// reloaded result the dates and ZhiKang values from the previous save remain. A sheet
        /// without the identification part identifies nothing: its KangTiIdentity values are
        /// empty.
        /// </summary>
        public void SetValue(Resultspercentage result, AnswerInfoViewModel model)
        {
            // Each graded field gets its own ScoreInfo built with a label. Calculation compares
            // only what GetValue returns, so a change to this conversion changes grading for the
            // lab and the reference sheet alike.
            result.Abo1 = new ScoreInfo("ABO1").GetValue(model.Result_11_1);
            // RH values come from Result_12_n, the same numbers that Calculation uses as FieldName
            // "12".
            result.RH1 = new ScoreInfo("RH1").GetValue(model.Result_12_1);

            result.Abo2 = new ScoreInfo("ABO2").GetValue(model.Result_11_2);
            result.RH2 = new ScoreInfo("RH2").GetValue(model.Result_12_2);

            result.Abo3 = new ScoreInfo("ABO3").GetValue(model.Result_11_3);
            result.RH3 = new ScoreInfo("RH3").GetValue(model.Result_12_3);


            // Screening values come from Result_21_n. These fields are assigned on every call,
            // whether or not any sheet part is null.
            result.KangTiFilter1 = new ScoreInfo("Filter1").GetValue(model.Result_21_1);
            result.KangTiFilter2 = new ScoreInfo("Filter2").GetValue(model.Result_21_2);
            result.KangTiFilter3 = new ScoreInfo("Filter3").GetValue(model.Result_21_3);


            // Crossmatch sheet fields Result_31_P, Result_32_P and Result_33_P fill
            // JiaoChaPeiXingP with the W, Y and Z suffixes in that order, for patient P from 1 to
            // 3.
            result.JiaoChaPeiXing1W = new ScoreInfo("Patient1X").GetValue(model.Result_31_1);
            result.JiaoChaPeiXing1Y = new ScoreInfo("Patient1Y").GetValue(model.Result_32_1);
            result.JiaoChaPeiXing1Z = new ScoreInfo("Patient1Z").GetValue(model.Result_33_1);

            result.JiaoChaPeiXing2W = new ScoreInfo("Patient2X").GetValue(model.Result_31_2);
            result.JiaoChaPeiXing2Y = new ScoreInfo("Patient2Y").GetValue(model.Result_32_2);
            result.JiaoChaPeiXing2Z = new ScoreInfo("Patient2Z").GetValue(model.Result_33_2);

            result.JiaoChaPeiXing3W = new ScoreInfo("Patient3X").GetValue(model.Result_31_3);
            result.JiaoChaPeiXing3Y = new ScoreInfo("Patient3Y").GetValue(model.Result_32_3);
            result.JiaoChaPeiXing3Z = new ScoreInfo("Patient3Z").GetValue(model.Result_33_3);



            if(model.Part1!=null)
            {
                // Both dates are copied from Part1 as they are, with no conversion or check.
                result.RevDate = model.Part1.RevDate;
                result.TestDate = model.Part1.TestDate;
            }
            // These four text fields are assigned on every call. When their part is missing,
            // GetValue returns an empty string, so the stored text is replaced with "" rather than
            // kept.
            result.SampleQuality = GetValue("SampleQuality",model);
            result.laboratoryMethod = GetValue("laboratoryMethod", model);
            result.Reagents = GetValue("Reagents", model);




            // CellNumber reads Part5, the same part that feeds identification below.
            result.CellNumber = GetValue("CellNumber", model);

            if(model.Part4!=null)
            {
                // GetZhiKangValue receives the whole model, not Part4. The Part4 check only
                // decides whether these three fields are touched at all.
                result.ZhiKang1 = new ScoreInfo().GetZhiKangValue("ZhiKang1", model);
                result.ZhiKang2 = new ScoreInfo().GetZhiKangValue("ZhiKang2", model);
                result.ZhiKang3 = new ScoreInfo().GetZhiKangValue("ZhiKang3", model);
            }
            if(model.Part5!=null)
            {
                // GetIdentityValue receives Part5 only. The strings it returns are what
                // Calculation's Contains and "UI" tests examine.
                result.KangTiIdentity1 = new ScoreInfo().GetIdentityValue("Identity1", model.Part5);
                result.KangTiIdentity2 = new ScoreInfo().GetIdentityValue("Identity2", model.Part5);
                result.KangTiIdentity3 = new ScoreInfo().GetIdentityValue("Identity3", model.Part5);
            }
            else
            {
                // A chained assignment sets all three fields to the same empty string.
                result.KangTiIdentity1 = result.KangTiIdentity2 = result.KangTiIdentity3 = "";
            }
        }

        /// <summary>
        /// 样本质量、实验方法、试剂来源
        /// </summary>
        public string GetValue(string key, AnswerInfoViewModel model)
        {
            // The key selects exactly one block. An unknown key, or a null part for that key,
            // returns an empty string.
            string v = "";
            if (key== "SampleQuality" && model.Part1!=null)
            {
                // A sample line is written only when answered. A value equal to its own field name
                // in lower case, such as cb3_11, counts as satisfied, and anything else counts as
                // unsatisfied. This match is case-sensitive, unlike the CellNumber block.
                if(!string.IsNullOrEmpty(model.Part1.CB3_11))
                {
                    if(model.Part1.CB3_11=="cb3_11")
                    {
                        // For example, with CB3_11 equal to "cb3_11" and CB3_14 equal to "x", and
                        // the other fields empty, the result is "患者血浆P1满意,患者细胞P1不满意,".
                        v += "患者血浆P1满意,";
                    }
                    else
                    {
                        v += "患者血浆P1不满意,";
                    }
                }
              
                // Plasma lines come in the fixed order P1, P2, P3, and each depends only on its
                // own field.
                if (!string.IsNullOrEmpty(model.Part1.CB3_12))
                {
                    if (model.Part1.CB3_12 == "cb3_12")
                    {
                        v += "患者血浆P2满意,";
                    }
                    else
                    {
                        v += "患者血浆P2不满意,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part1.CB3_13))
                {
                    if (model.Part1.CB3_13 == "cb3_13")
                    {
                        v += "患者血浆P3满意,";
                    }
                    else
                    {
                        v += "患者血浆P3不满意,";
                    }
                }

                // The patient cell lines P1 to P3 follow the plasma lines and use the same
                // self-name test.
                if (!string.IsNullOrEmpty(model.Part1.CB3_14))
                {
                    if (model.Part1.CB3_14 == "cb3_14")
                    {
                        v += "患者细胞P1满意,";
                    }
                    else
                    {
                        v += "患者细胞P1不满意,";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part1.CB3_15))
                {
                    if (model.Part1.CB3_15 == "cb3_15")
                    {
                        v += "患者细胞P2满意,";
                    }
                    else
                    {
                        v += "患者细胞P2不满意,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part1.CB3_16))
                {
                    if (model.Part1.CB3_16 == "cb3_16")
                    {
                        v += "患者细胞P3满意,";
                    }
                    else
                    {
                        v += "患者细胞P3不满意,";
                    }
                }
                // The three donor lines come last, in the order Dw, Dy, Dz. Every line ends with
                // an ASCII comma, including the last one.
                if (!string.IsNullOrEmpty(model.Part1.CB3_17))
                {
                    if (model.Part1.CB3_17 == "cb3_17")
                    {
                        v += "献血者细胞Dw满意,";
                    }
                    else
                    {
                        v += "献血者细胞Dw不满意,";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part1.CB3_18))
                {
                    if (model.Part1.CB3_18 == "cb3_18")
                    {
                        v += "献血者细胞Dy满意,";
                    }
                    else
                    {
                        v += "献血者细胞Dy不满意,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part1.CB3_19))
                {
                    if (model.Part1.CB3_19 == "cb3_19")
                    {
                        v += "献血者细胞Dz满意,";
                    }
                    else
                    {
                        v += "献血者细胞Dz不满意,";
                    }
                }

            }
            //实验方法
            if(key=="laboratoryMethod" && model.Part2!=null)
            {
                // Every heading is always included, so with Part2 present the text is never empty,
                // even when nothing is ticked. In CB5_MT, M picks the method text in the order
                // listed and T picks the heading (1 ABO, 2 D, 3 screening, 4 identification, 5
                // crossmatch). With only CB5_11 and CB5_12 true the result is
                // "ABO定型：盐水试管，D定型:盐水试管，抗体筛选:抗体鉴定:交叉配血:".
                string abo = "ABO定型：";
                // Headings use a full-width colon for ABO but an ASCII colon for the rest. Each
                // method text is appended to its heading as it is found.
                string rh = "D定型:";
                string filter = "抗体筛选:";
                string Identity = "抗体鉴定:";
                string cross = "交叉配血:";
                if (!string.IsNullOrEmpty(model.Part2.CB5_11))
                {
                    // The check is case-insensitive through ToLower. Any other non-empty value
                    // adds nothing.
                    if(model.Part2.CB5_11.ToLower()=="true")
                    {
                        abo += "盐水试管，";
                    }
                }

                // CB5_21 to CB5_71 add the remaining ABO methods. The same seven-method order
                // repeats under every heading.
                if (!string.IsNullOrEmpty(model.Part2.CB5_21))
                {
                    if (model.Part2.CB5_21.ToLower() == "true")
                    {
                        abo += "抗人球试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_31))
                {
                    if (model.Part2.CB5_31.ToLower() == "true")
                    {
                        abo += "聚凝胺，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_41))
                {
                    if (model.Part2.CB5_41.ToLower() == "true")
                    {
                        abo += "柱凝集，";
                    }
                }
                // Only an exact "true", ignoring case, appends text. Values such as "on" or "1"
                // add nothing.
                if (!string.IsNullOrEmpty(model.Part2.CB5_51))
                {
                    if (model.Part2.CB5_51.ToLower() == "true")
                    {
                        abo += "酶法，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_61))
                {
                    if (model.Part2.CB5_61.ToLower() == "true")
                    {
                        abo += "微量板法，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_71))
                {
                    if (model.Part2.CB5_71.ToLower() == "true")
                    {
                        abo += "其他，";
                    }
                }


                //RH
                if (!string.IsNullOrEmpty(model.Part2.CB5_12))
                {
                    // D typing reads the column that ends in 2, from CB5_12 to CB5_72, and appends
                    // the same method texts.
                    if (model.Part2.CB5_12.ToLower() == "true")
                    {
                        rh += "盐水试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_22))
                {
                    if (model.Part2.CB5_22.ToLower() == "true")
                    {
                        rh += "抗人球试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_32))
                {
                    if (model.Part2.CB5_32.ToLower() == "true")
                    {
                        rh += "聚凝胺，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_42))
                {
                    if (model.Part2.CB5_42.ToLower() == "true")
                    {
                        rh += "柱凝集，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_52))
                {
                    if (model.Part2.CB5_52.ToLower() == "true")
                    {
                        rh += "酶法，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_62))
                {
                    if (model.Part2.CB5_62.ToLower() == "true")
                    {
                        rh += "微量板法，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_72))
                {
                    if (model.Part2.CB5_72.ToLower() == "true")
                    {
                        rh += "其他，";
                    }
                }


                // Antibody screening reads the column ending in 3, from CB5_13 to CB5_73, into
                // filter.
                if (!string.IsNullOrEmpty(model.Part2.CB5_13))
                {
                    if (model.Part2.CB5_13.ToLower() == "true")
                    {
                        filter += "盐水试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_23))
                {
                    if (model.Part2.CB5_23.ToLower() == "true")
                    {
                        filter += "抗人球试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_33))
                {
                    if (model.Part2.CB5_33.ToLower() == "true")
                    {
                        filter += "聚凝胺，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_43))
                {
                    if (model.Part2.CB5_43.ToLower() == "true")
                    {
                        filter += "柱凝集，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_53))
                {
                    if (model.Part2.CB5_53.ToLower() == "true")
                    {
                        filter += "酶法，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_63))
                {
                    if (model.Part2.CB5_63.ToLower() == "true")
                    {
                        filter += "微量板法，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_73))
                {
                    if (model.Part2.CB5_73.ToLower() == "true")
                    {
                        filter += "其他，";
                    }
                }


                // Antibody identification reads the column ending in 4, from CB5_14 to CB5_74,
                // into Identity.
                if (!string.IsNullOrEmpty(model.Part2.CB5_14))
                {
                    if (model.Part2.CB5_14.ToLower() == "true")
                    {
                        Identity += "盐水试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_24))
                {
                    if (model.Part2.CB5_24.ToLower() == "true")
                    {
                        Identity += "抗人球试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_34))
                {
                    if (model.Part2.CB5_34.ToLower() == "true")
                    {
                        Identity += "聚凝胺，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_44))
                {
                    if (model.Part2.CB5_44.ToLower() == "true")
                    {
                        Identity += "柱凝集，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_54))
                {
                    if (model.Part2.CB5_54.ToLower() == "true")
                    {
                        Identity += "酶法，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_64))
                {
                    if (model.Part2.CB5_64.ToLower() == "true")
                    {
                        Identity += "微量板法，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_74))
                {
                    if (model.Part2.CB5_74.ToLower() == "true")
                    {
                        Identity += "其他，";
                    }
                }



                // Crossmatch reads the column ending in 5, from CB5_15 to CB5_75, into cross.
                if (!string.IsNullOrEmpty(model.Part2.CB5_15))
                {
                    if (model.Part2.CB5_15.ToLower() == "true")
                    {
                        cross += "盐水试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_25))
                {
                    if (model.Part2.CB5_25.ToLower() == "true")
                    {
                        cross += "抗人球试管，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_35))
                {
                    if (model.Part2.CB5_35.ToLower() == "true")
                    {
                        cross += "聚凝胺，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_45))
                {
                    if (model.Part2.CB5_45.ToLower() == "true")
                    {
                        cross += "柱凝集，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_55))
                {
                    if (model.Part2.CB5_55.ToLower() == "true")
                    {
                        cross += "酶法，";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part2.CB5_65))
                {
                    if (model.Part2.CB5_65.ToLower() == "true")
                    {
                        cross += "微量板法，";
                    }
                }

                if (!string.IsNullOrEmpty(model.Part2.CB5_75))
                {
                    if (model.Part2.CB5_75.ToLower() == "true")
                    {
                        cross += "其他，";
                    }
                }
                // The headings are joined with no separator between them. Method entries end in a
                // full-width comma, while the other blocks use an ASCII comma. A trailing
                // separator is always left in place.
                v = abo + rh + filter + Identity + cross;
            }

            //试剂
            if (key=="Reagents" && model.Part2!=null)
            {
                // Factory1 to Factory14 each add a label, the entered text and a comma, in fixed
                // order, and empty ones are skipped. The entered text is copied as is, so a comma
                // inside it reads like a separator.
                if (!string.IsNullOrEmpty(model.Part2.Factory1))
                {
                    // For example, with Factory1 "X" and Factory5 "Y" and all others empty, v
                    // becomes "抗-A，抗B:X,聚凝胺:Y,".
                    v += "抗-A，抗B:" + model.Part2.Factory1 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory2))
                {
                    v += "抗-AB:" + model.Part2.Factory2 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory3))
                {
                    v += "抗-D(1):" + model.Part2.Factory3+",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory4))
                {
                    v += "抗-D(2):" + model.Part2.Factory4 + ",";
                }

                // Factory5 to Factory10 cover the enhancement and antiglobulin reagents in fixed
                // order. Factory10 is a catch-all "其他" entry.
                if (!string.IsNullOrEmpty(model.Part2.Factory5))
                {
                    v += "聚凝胺:" + model.Part2.Factory5 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory6))
                {
                    v += "多特异性抗人球:" + model.Part2.Factory6 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory7))
                {
                    v += "抗IgG:" + model.Part2.Factory7 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory8))
                {
                    v += "柱凝集1:" + model.Part2.Factory8 + ",";
                }

                if (!string.IsNullOrEmpty(model.Part2.Factory9))
                {
                    v += "柱凝集2:" + model.Part2.Factory9 + ",";
                }

                if (!string.IsNullOrEmpty(model.Part2.Factory10))
                {
                    v += "其他:" + model.Part2.Factory10 + ",";
                }



                // Factory11 to Factory14 label the cell reagents and come after all the antiserum
                // entries.
                if (!string.IsNullOrEmpty(model.Part2.Factory11))
                {
                    v += "筛选细胞:" + model.Part2.Factory11 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory12))
                {
                    v += "谱细胞1:" + model.Part2.Factory12 + ",";
                }
                if (!string.IsNullOrEmpty(model.Part2.Factory13))
                {
                    v += "谱细胞2:" + model.Part2.Factory13 + ",";
                }

                if (!string.IsNullOrEmpty(model.Part2.Factory14))
                {
                    v += "酶处理谱细胞:" + model.Part2.Factory14 + ",";
                }
            }


         
            if(key=="CellNumber" && model.Part5!=null)
            {
                // In CB11_PR, P is the patient (1 to 3) and R the range (<=14, 15-25, >25). Each
                // box is checked on its own, so more than one range can be written for the same
                // patient. The value is lower-cased before the comparison.
                if (!string.IsNullOrEmpty(model.Part5.CB11_11))
                {
                    if (model.Part5.CB11_11.ToLower() == "cb11_11")
                    {
                        // For example, CB11_12 set to "CB11_12" matches after ToLower and adds
                        // "患者1:15-25,". A value of "yes" adds nothing.
                        v += "患者1:<=14,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part5.CB11_12))
                {
                    if (model.Part5.CB11_12.ToLower() == "cb11_12")
                    {
                        v += "患者1:15-25,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part5.CB11_13))
                {
                    if (model.Part5.CB11_13.ToLower() == "cb11_13")
                    {
                        v += "患者1:>25,";
                    }
                }
                // Patient 2's three ranges follow patient 1's, so the text always lists patients
                // in ascending order.
                if (!string.IsNullOrEmpty(model.Part5.CB11_21))
                {
                    if (model.Part5.CB11_21.ToLower() == "cb11_21")
                    {
                        v += "患者2:<=14,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part5.CB11_22))
                {
                    if (model.Part5.CB11_22.ToLower() == "cb11_22")
                    {
                        v += "患者2:15-25,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part5.CB11_23))
                {
                    if (model.Part5.CB11_23.ToLower() == "cb11_23")
                    {
                        v += "患者2:>25,";
                    }
                }
                // Patient 3 comes last. If boxes 31 and 33 are both set, the text ends
                // "患者3:<=14,患者3:>25,".
                if (!string.IsNullOrEmpty(model.Part5.CB11_31))
                {
                    if (model.Part5.CB11_31.ToLower() == "cb11_31")
                    {
                        v += "患者3:<=14,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part5.CB11_32))
                {
                    if (model.Part5.CB11_32.ToLower() == "cb11_32")
                    {
                        v += "患者3:15-25,";
                    }
                }
                if (!string.IsNullOrEmpty(model.Part5.CB11_33))
                {
                    if (model.Part5.CB11_33.ToLower() == "cb11_33")
                    {
                        v += "患者3:>25,";
                    }
                }
            }

            // v is empty when the key matches none of the four names or its part is null.
            // Otherwise it holds the text built by the one block that matched.
            return v;
        }
    }
}
