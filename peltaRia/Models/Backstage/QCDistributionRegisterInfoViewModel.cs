/*
 * Moves one lab's registration for a QC distribution between the stored record and the page model.
 * It also grades the lab's submitted answers against the distribution's standard answers.
 * FromEntity copies the record and adds distribution and lab details through services resolved
 * from PalGainEngine. It then parses the answer JSON into AnswerInfo and, once the registration is
 * submitted, builds the Scores list by comparing each answer item with the standard JSON and
 * taking point values from the distribution's approvals. The two ToEntity overloads go the other
 * way: they load the stored record by Id or start a new one, stamp it, and for the page model
 * serialize AnswerInfo back into AnswerJSON.
 */
using BatchService.Framework.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Service.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// Holds a registration's own fields, display fields drawn from its distribution and lab, the
    /// parsed answers and the computed scores. Every method here gets AccountService or QCService
    /// from PalGainEngine.Instance, so the engine must be able to resolve them.
    /// </summary>
    public class QCDistributionRegisterInfoViewModel
    {
        /// <summary>
        /// Registration Id. ToEntity finds the stored record by it, and 0 or an Id with no stored
        /// record leads to a new entity built from this model.
        /// </summary>
        public int Id { get; set; }
        public bool IsSelected { get; set; }
        public bool IsCharged { get; set; }
        public bool IsSendEmail { get; set; }
        /// <summary>
        /// FromEntity loads this distribution for its dates, number, completion flag and standard
        /// answers, and filters the approvals that give point values by it.
        /// </summary>
        public int QCDistributionId { get; set; }
        /// <summary>
        /// The values 1 to 4 become "I" to "IV" in ProjectDescribeString. During scoring, projects
        /// 2, 3 and 4 zero the RealScore of some item groups (see FromEntity).
        /// </summary>
        public int ProjectId { get; set; }
        public string SampleNo { get; set; }
        /// <summary>
        /// ToEntity sets this to true whenever the trimmed EMSNo is non-empty and never sets it
        /// back to false.
        /// </summary>
        public bool IsSendEMS { get; set; }
        public string EMSNo { get; set; }
        public string PacketContent { get; set; }
        public string Remark { get; set; }
        public bool IsModified { get; set; }
        /// <summary>
        /// When true, FromEntity builds Scores, and ToEntity stamps SubmitTime and, only the first
        /// time, FirstTimeSubmitTime.
        /// </summary>
        public bool IsSubmit { get; set; }
        public bool IsEnding { get; set; }

        /// <summary>
        /// Filled only by FromEntity from ProjectId.
        /// </summary>
        public string ProjectDescribeString { get; set; }

        /// <summary>
        /// This field and the next three are copied in FromEntity from the distribution's view
        /// model, QCDistributionAllCompleteFlag from its IsSubmitAll. They stay as the copier left
        /// them if the distribution lookup finds nothing.
        /// </summary>
        public string IssuedDateString { get; set; }
        public string CloseDateString { get; set; }
        public string QCDistributionNo { get; set; }
        public bool QCDistributionAllCompleteFlag { get; set; }



        /// <summary>
        /// 实验室Id
        /// </summary>
        public int LabId { get; set; }
        /// <summary>
        /// 实验室编号、定标号
        /// </summary>
        public string LabCode { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// 检测结果
        /// </summary>
        public string AnswerJSON { get; set; }
        /// <summary>
        /// 实验室数据解析后对象
        /// </summary>
        public AnswerInfoViewModel AnswerInfo { get; set; }
        /// <summary>
        /// 重新发布时间
        /// </summary>
        public DateTime? SubmitTime { get; set; }
        /// <summary>
        /// 提交人
        /// </summary>
        public string SubmitUserNo { get; set; }
        /// <summary>
        /// 页面首次提交时间
        /// </summary>
        public DateTime? FirstTimeSubmitTime { get; set; }
        /// <summary>
        /// Both ToEntity overloads set this to the current time on every call.
        /// </summary>
        public DateTime ModifyTime { get; set; }
        public DateTime? LastPageModifyTime { get; set; }


        /// <summary>
        /// 实验室名称
        /// </summary>
        public string LabName { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 回复信件号
        /// </summary>
        public string LetterNo { get; set; }
        /// <summary>
        /// 成绩备注
        /// </summary>
        public string ChargeRemark { get; set; }
        public DateTime? ChargeTime { get; set; }
        public DateTime? SendEMSTime { get; set; }


        /// <summary>
        /// FromEntity builds this list only for submitted registrations: 33 items in a fixed order
        /// of ABO/RH, Filter, Identity, Patient, ZhiKang, then Part6. Score holds an item's
        /// approval points, and RealScore is set from them when the lab's value differs from the
        /// standard.
        /// </summary>
        public List<ScoreInfo> Scores { get; set; }

        public bool IsCount { get; set; }

        /// <summary>
        /// Finds the stored registration for the argument's QCDistributionId and for the lab whose
        /// LabCode matches the argument's LabCode ignoring case. It returns null when either lookup
        /// fails. The entity comes back as loaded, so nothing from the view model is copied into
        /// it, and this instance's own fields are not read.
        /// </summary>
        public QCDistributionRegisterInfo ToEntityByLabCode(QCDistributionRegisterInfoViewModel regInfoViewModel)
        {
            var labId = 0;
            AccountService accountService = PalGainEngine.Instance.Resolve<AccountService>();
            // Both sides are lowered before comparing, so "ab01" matches "AB01". If several labs
            // share a code, the first match is taken.
            UserRequestInfo labInfo = accountService.GetUserRequestInfoQueryable().FirstOrDefault(p => p.LabCode.ToLower() == regInfoViewModel.LabCode.ToLower());
            if (labInfo != null)
            {
                labId = labInfo.Id;
            }
            else
            {
                return null;
            }
            QCService qCService = PalGainEngine.Instance.Resolve<QCService>();
            // The first registration that matches both the distribution and the found lab's Id is
            // returned.
            var modifyInfoModel = qCService.GetQcDistributionRegisters().FirstOrDefault(p => p.QCDistributionId == regInfoViewModel.QCDistributionId && p.LabId == labId);
            if (modifyInfoModel != null)
            {
                return modifyInfoModel;
            }
            return null;
        }


        /// <summary>
        /// Seeds a new registration model from a lab record by copying its same-named properties.
        /// </summary>
        public QCDistributionRegisterInfoViewModel CopyFromLabInfo(UserRequestInfo labInfo)
        {
            QCDistributionRegisterInfoViewModel viewModel = ClassValueCopier.Mapper<QCDistributionRegisterInfoViewModel, UserRequestInfo>(labInfo);
            // The copier can carry the lab record's own Id into Id. Resetting it to 0 and putting
            // the lab's Id into LabId stops ToEntity from looking up a registration by the lab's
            // number.
            viewModel.Id = 0;
            viewModel.LabId = labInfo.Id;

            return viewModel;
        }


        /// <summary>
        /// Builds the page model for one stored registration. It copies the entity's same-named
        /// fields, adds display values from the distribution and lab, parses AnswerJSON into
        /// AnswerInfo, and grades the answers when IsSubmit is set. The two services are resolved
        /// once and reused by the scoring lambdas below.
        /// </summary>
        public static QCDistributionRegisterInfoViewModel FromEntity(QCDistributionRegisterInfo entity)
        {
            QCDistributionRegisterInfoViewModel viewModel = ClassValueCopier.Mapper<QCDistributionRegisterInfoViewModel, QCDistributionRegisterInfo>(entity);
            #region
            // Any other ProjectId leaves ProjectDescribeString as the copier left it.
            switch (viewModel.ProjectId)
            {
                case 1:
                    viewModel.ProjectDescribeString = "I";
                    break;
                case 2:
                    viewModel.ProjectDescribeString = "II";
                    break;
                case 3:
                    viewModel.ProjectDescribeString = "III";
                    break;
                case 4:
                    viewModel.ProjectDescribeString = "IV";
                    break;
                default:
                    break;
            }
            #endregion

            #region
            AccountService accountService = PalGainEngine.Instance.Resolve<AccountService>();
            QCService qCService = PalGainEngine.Instance.Resolve<QCService>();
            // Each lookup takes the first match by Id. The null checks below decide whether the
            // distribution and lab fields are filled, and the distribution view model is also what
            // gates scoring.
            QCDistribution qcDistributionInfo = qCService.GetQcDistributions().FirstOrDefault(p => p.Id == entity.QCDistributionId);
            QCDistributionInfoViewModel qcDistributionViewModel = QCDistributionInfoViewModel.FromEntity(qcDistributionInfo);
            UserRequestInfo labInfo = accountService.GetUserRequestInfoQueryable().FirstOrDefault(p => p.Id == entity.LabId);
            UserRequestInfoModel labInfoViewModel = UserRequestInfoModel.FromEntity(labInfo);
            if (qcDistributionViewModel != null)
            {
                viewModel.IssuedDateString = qcDistributionViewModel.IssuedDateString;
                viewModel.CloseDateString = qcDistributionViewModel.CloseDateString;
                viewModel.QCDistributionNo = qcDistributionViewModel.DistNo;
                viewModel.QCDistributionAllCompleteFlag = qcDistributionViewModel.IsSubmitAll;
            }
            if (labInfoViewModel != null)
            {
                viewModel.LabCode = labInfoViewModel.LabCode;
                // LabId is set again from the lab found by entity.LabId, so it keeps the same
                // value.
                viewModel.LabId = labInfoViewModel.Id;
                viewModel.CompanyName =labInfoViewModel.CompanyName;
            }
            #endregion



            // After either branch, AnswerInfo and all six parts are non-null. The scoring code
            // depends on this when it reads Part4 and Part5 without checks.
            if (!String.IsNullOrEmpty(entity.AnswerJSON))
            {
                viewModel.AnswerInfo = JsonHelper.JsonDeserialize<AnswerInfoViewModel>(entity.AnswerJSON);

                #region 
                // JSON that lacks a part, or holds null for it, leaves that part null after
                // deserializing, so each such part is replaced by an empty instance.
                if (viewModel.AnswerInfo.Part1 == null)
                {
                    viewModel.AnswerInfo.Part1 = new AnswerInfoViewModel.Part1Class();
                }
                if (viewModel.AnswerInfo.Part2 == null)
                {
                    viewModel.AnswerInfo.Part2 = new AnswerInfoViewModel.Part2Class();
                }
                if (viewModel.AnswerInfo.Part3 == null)
                {
                    viewModel.AnswerInfo.Part3 = new AnswerInfoViewModel.Part3Class();
                }
                if (viewModel.AnswerInfo.Part4 == null)
                {
                    viewModel.AnswerInfo.Part4 = new AnswerInfoViewModel.Part4Class();
                }
                if (viewModel.AnswerInfo.Part5 == null)
                {
                    viewModel.AnswerInfo.Part5 = new AnswerInfoViewModel.Part5Class();
                }
                if (viewModel.AnswerInfo.Part6 == null)
                {
                    viewModel.AnswerInfo.Part6 = new AnswerInfoViewModel.Part6Class();
                }
                #endregion
            }
            else
            {
                #region
                // A null or empty AnswerJSON gives a fresh answer object with six empty parts.
                viewModel.AnswerInfo = new AnswerInfoViewModel();
                viewModel.AnswerInfo.Part1 = new AnswerInfoViewModel.Part1Class();
                viewModel.AnswerInfo.Part2 = new AnswerInfoViewModel.Part2Class();
                viewModel.AnswerInfo.Part3 = new AnswerInfoViewModel.Part3Class();
                viewModel.AnswerInfo.Part4 = new AnswerInfoViewModel.Part4Class();
                viewModel.AnswerInfo.Part5 = new AnswerInfoViewModel.Part5Class();
                viewModel.AnswerInfo.Part6 = new AnswerInfoViewModel.Part6Class();
                #endregion
            }


            #region 计算成绩
            // Scores are built only for submitted registrations whose distribution has standard
            // answers. Otherwise this method does not set Scores.
            if (viewModel.IsSubmit)
            {
                if (qcDistributionViewModel != null && qcDistributionViewModel.AnswerJSON != null)
                {
                    // Point values come from the distribution's approvals, each keyed by FieldName
                    // (an item group such as "11" or "21") and FieldPatient ("1" to "3").
                    var approvals = qCService.GetApprovals().Where(p => p.QCDistributionID == entity.QCDistributionId);
                    // The standard answers are read from a raw JObject: Result_ keys at the top
                    // level, and the Part4, Part5 and Part6 objects by name. The lab's answers are
                    // read through the typed AnswerInfo.
                    JObject standAnswerInfo = JsonConvert.DeserializeObject(qcDistributionViewModel.AnswerJSON) as JObject;
                    List<ScoreInfo> Scores = new List<ScoreInfo>();
                    // The list is attached before it is filled so that later groups can read
                    // earlier entries. The Identity group looks up the Filter entries by name.
                    viewModel.Scores = Scores;
                    JObject partObj = standAnswerInfo["Part1"] as JObject;
                    // index runs from 1 to 6 alongside these names and picks the keys. Odd steps
                    // use group "11", even steps use "12", and each pair moves to the next
                    // patient. For example, index 3 ("ABO2") reads Result_11_2 and the "11"/"2"
                    // approval.
                    List<string> fieldNameList = new List<string>() { "ABO1", "RH1", "ABO2", "RH2", "ABO3", "RH3" };
                    var index = 1;
                    fieldNameList.ForEach(field =>
                    {
                        ScoreInfo scoreInfo = new ScoreInfo();
                        scoreInfo.Name = field;
                        Scores.Add(scoreInfo);
                        var fieldName = "";
                        var fieldPatient = "";
                        if (index == 1)
                        {
                            fieldName = "11";
                            fieldPatient = "1";
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_11_1.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_11_1"].TryParseToString());
                        }
                        else if (index == 2)
                        {
                            fieldName = "12";
                            fieldPatient = "1";
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_12_1.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_12_1"].TryParseToString());
                        }
                        else if (index == 3)
                        {
                            fieldName = "11";
                            fieldPatient = "2";
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_11_2.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_11_2"].TryParseToString());
                        }
                        else if (index == 4)
                        {
                            fieldName = "12";
                            fieldPatient = "2";
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_12_2.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_12_2"].TryParseToString());
                        }
                        else if (index == 5)
                        {
                            fieldName = "11";
                            fieldPatient = "3";
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_11_3.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_11_3"].TryParseToString());
                        }
                        else if (index == 6)
                        {
                            fieldName = "12";
                            fieldPatient = "3";
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_12_3.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_12_3"].TryParseToString());
                        }

                        // In this group, Score is taken from the approval whether or not the
                        // values match. A missing approval leaves both Score and RealScore unset.
                        var approval = approvals.FirstOrDefault(p => p.FieldName == fieldName && p.FieldPatient == fieldPatient);
                        if (approval != null)
                        {
                            scoreInfo.Score = approval.Score;
                        }

                        // RealScore takes the full approval points only when an approval exists
                        // and the standard and lab values differ; a match leaves RealScore as the
                        // new ScoreInfo had it. Example: approval 5, standard "A" and lab "B" give
                        // Score 5 and RealScore 5.
                        if (scoreInfo.StandValue != scoreInfo.RealValue && approval != null)
                        {
                            scoreInfo.RealScore = approval.Score;
                        }
                        scoreInfo.Value = scoreInfo.GetValue();
                        index++;
                    });

                    // All Filter items use group "21". The name picks the patient "1" to "3" and
                    // the matching Result_21_n keys.
                    fieldNameList = new List<string>() { "Filter1", "Filter2", "Filter3" };
                    fieldNameList.ForEach(field =>
                    {
                        ScoreInfo scoreInfo = new ScoreInfo();
                        scoreInfo.Name = field;
                        Scores.Add(scoreInfo);

                        var fieldName = "21";
                        var fieldPatient = "";
                        if (field == "Filter1")
                        {
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_21_1.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_21_1"].TryParseToString());
                            fieldPatient = "1";
                        }
                        else if (field == "Filter2")
                        {
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_21_2.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_21_2"].TryParseToString());
                            fieldPatient = "2";
                        }
                        else if (field == "Filter3")
                        {
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_21_3.TryParseToString());
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_21_3"].TryParseToString());
                            fieldPatient = "3";
                        }


                        var thisApproval = approvals.FirstOrDefault(p => p.FieldName == fieldName && p.FieldPatient == fieldPatient);
                        if (thisApproval != null)
                        {
                            scoreInfo.Score = thisApproval.Score;
                            if (scoreInfo.StandValue != scoreInfo.RealValue)
                            {
                                scoreInfo.RealScore = thisApproval.Score;
                            }
                        }

                        scoreInfo.Value = scoreInfo.GetValue();

                        // Project 3 zeroes RealScore after Value is set, so its Filter items still
                        // show their values and Score but carry no points.
                        if (viewModel.ProjectId == 3)
                        {
                            scoreInfo.RealScore = 0;
                        }
                    });

                    // Identity items use group "22". Their values come from AnswerInfo.Part5 and
                    // the standard Part5 object through GetIdentityValue and
                    // GetIdentityStandValue.
                    fieldNameList = new List<string>() { "Identity1", "Identity2", "Identity3" };
                    partObj = standAnswerInfo["Part5"] as JObject;
                    fieldNameList.ForEach(field =>
                    {
                        ScoreInfo scoreInfo = new ScoreInfo();
                        scoreInfo.Name = field;
                        Scores.Add(scoreInfo);
                        var fieldName = "22";
                        var fieldPatient = "";
                        // Holds the RealScore of the Filter item with the same number, found by
                        // name in the list built above, so this loop must run after the Filter
                        // loop.
                        var filterScore = 0.0;
                        scoreInfo.RealValue = scoreInfo.GetIdentityValue(field, viewModel.AnswerInfo.Part5);
                        scoreInfo.StandValue = scoreInfo.GetIdentityStandValue(field, partObj);
                        if (field == "Identity1")
                        {
                            fieldPatient = "1";
                            filterScore = Scores.FirstOrDefault(p => p.Name == "Filter1").RealScore;
                        }
                        else if (field == "Identity2")
                        {
                            fieldPatient = "2";
                            filterScore = Scores.FirstOrDefault(p => p.Name == "Filter2").RealScore;
                        }
                        else if(field == "Identity3")
                        {
                            fieldPatient = "3";
                            filterScore = Scores.FirstOrDefault(p => p.Name == "Filter3").RealScore;
                        }

                        var approval = approvals.FirstOrDefault(p => p.FieldName == fieldName && p.FieldPatient == fieldPatient);
                        if (approval != null)
                        {
                            scoreInfo.Score = approval.Score;
                        }

                        // An Identity item is graded here only when its Filter item carries no
                        // points. A differing value earns half the points if it contains the
                        // standard text, and the full points otherwise. Example: Score 8, Filter
                        // RealScore 0, standard "A" and lab "AB" give RealScore 4.
                        if (filterScore == 0)
                        {
                            if (scoreInfo.RealValue != scoreInfo.StandValue)
                            {
                                if (scoreInfo.RealValue.Contains(scoreInfo.StandValue))
                                {
                                    scoreInfo.RealScore = scoreInfo.Score / 2;
                                }
                                else
                                {
                                    scoreInfo.RealScore = scoreInfo.Score;
                                }
                            }
                        }

                        // A lab value containing "UI" has its RealScore halved after the step
                        // above. With Score 8, standard "A" and lab "A UI", RealScore goes to 4
                        // and then to 2.
                        if (scoreInfo.RealValue.IndexOf("UI") >= 0)
                        {
                            scoreInfo.RealScore = scoreInfo.RealScore / 2;
                        }

                        // Projects 2, 3 and 4 clear both the Identity points and the shown lab
                        // value, leaving Score and StandValue in place.
                        if (viewModel.ProjectId == 2 || viewModel.ProjectId == 3 || viewModel.ProjectId == 4)
                        {
                            scoreInfo.RealScore = 0;
                            scoreInfo.RealValue = "";
                        }
                    });

                    // Patient items use groups "31", "32" and "33" for the X, Y and Z suffixes,
                    // with the patient number taken from the name. For example, "Patient2Y" reads
                    // Result_32_2 and the "32"/"2" approval.
                    fieldNameList = new List<string>() {
                    "Patient1X","Patient1Y","Patient1Z",
                    "Patient2X","Patient2Y","Patient2Z",
                    "Patient3X","Patient3Y","Patient3Z"};
                    fieldNameList.ForEach(field =>
                    {
                        ScoreInfo scoreInfo = new ScoreInfo();
                        scoreInfo.Name = field;
                        Scores.Add(scoreInfo);
                        var fieldName = "";
                        var fieldPatient = "";
                        if (field == "Patient1X")
                        {
                            fieldName = "31";
                            fieldPatient = "1";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_31_1"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_31_1.TryParseToString());
                        }
                        else if (field == "Patient2X")
                        {
                            fieldName = "31";
                            fieldPatient = "2";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_31_2"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_31_2.TryParseToString());
                        }
                        else if (field == "Patient3X")
                        {
                            fieldName = "31";
                            fieldPatient = "3";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_31_3"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_31_3.TryParseToString());
                        }
                        else if (field == "Patient1Y")
                        {
                            fieldName = "32";
                            fieldPatient = "1";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_32_1"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_32_1.TryParseToString());
                        }
                        else if (field == "Patient2Y")
                        {
                            fieldName = "32";
                            fieldPatient = "2";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_32_2"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_32_2.TryParseToString());
                        }
                        else if (field == "Patient3Y")
                        {
                            fieldName = "32";
                            fieldPatient = "3";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_32_3"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_32_3.TryParseToString());
                        }
                        else if (field == "Patient1Z")
                        {
                            fieldName = "33";
                            fieldPatient = "1";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_33_1"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_33_1.TryParseToString());
                        }
                        else if (field == "Patient2Z")
                        {
                            fieldName = "33";
                            fieldPatient = "2";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_33_2"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_33_2.TryParseToString());
                        }
                        else if (field == "Patient3Z")
                        {
                            fieldName = "33";
                            fieldPatient = "3";
                            scoreInfo.StandValue = scoreInfo.GetValue(standAnswerInfo["Result_33_3"].TryParseToString());
                            scoreInfo.RealValue = scoreInfo.GetValue(viewModel.AnswerInfo.Result_33_3.TryParseToString());
                        }

                        var thisApproval = approvals.FirstOrDefault(p => p.FieldName == fieldName && p.FieldPatient == fieldPatient);
                        if (thisApproval != null)
                        {
                            scoreInfo.Score = thisApproval.Score;
                            if (scoreInfo.StandValue != scoreInfo.RealValue)
                            {
                                scoreInfo.RealScore = thisApproval.Score;
                            }
                        }

                        scoreInfo.Value = scoreInfo.GetValue();

                        // Projects 3 and 4 zero the Patient points after Value is set, so the
                        // values still show.
                        if (viewModel.ProjectId == 3 || viewModel.ProjectId == 4)
                        {
                            scoreInfo.RealScore = 0;
                        }

                    });

                    // ZhiKang items use group "13" and turn a pair of Part4 flags into one of two
                    // labels: CB9_n4 gives "阴性" and CB9_n5 gives "阳性" for patient n.
                    fieldNameList = new List<string>() {
                    "ZhiKang1"
                    ,"ZhiKang2"
                    ,"ZhiKang3"};
                    fieldNameList.ForEach(field =>
                    {
                        ScoreInfo scoreInfo = new ScoreInfo();
                        scoreInfo.Name = field;
                        Scores.Add(scoreInfo);
                        var fieldName = "13";
                        var fieldPatient = "";
                        if (field == "ZhiKang1")
                        {
                            fieldPatient = "1";
                            // The first flag that reads "True" wins. If neither does, the value
                            // stays unset, and two unset values count as a match when RealScore is
                            // decided below.
                            if (standAnswerInfo["Part4"]["CB9_14"].TryParseToString() == "True")
                            {
                                scoreInfo.StandValue = "阴性";
                            }
                            else if (standAnswerInfo["Part4"]["CB9_15"].TryParseToString() == "True")
                            {
                                scoreInfo.StandValue = "阳性";
                            }

                            if (viewModel.AnswerInfo.Part4.CB9_14 == "True")
                            {
                                scoreInfo.RealValue = "阴性";
                            }
                            else if (viewModel.AnswerInfo.Part4.CB9_15 == "True")
                            {
                                scoreInfo.RealValue = "阳性";
                            }
                        }
                        else if (field == "ZhiKang2")
                        {
                            fieldPatient = "2";
                            if (standAnswerInfo["Part4"]["CB9_24"].TryParseToString() == "True")
                            {
                                scoreInfo.StandValue = "阴性";
                            }
                            else if (standAnswerInfo["Part4"]["CB9_25"].TryParseToString() == "True")
                            {
                                scoreInfo.StandValue = "阳性";
                            }

                            if (viewModel.AnswerInfo.Part4.CB9_24 == "True")
                            {
                                scoreInfo.RealValue = "阴性";
                            }
                            else if (viewModel.AnswerInfo.Part4.CB9_25 == "True")
                            {
                                scoreInfo.RealValue = "阳性";
                            }
                        }
                        else if (field == "ZhiKang3")
                        {
                            fieldPatient = "3";
                            if (standAnswerInfo["Part4"]["CB9_34"].TryParseToString() == "True")
                            {
                                scoreInfo.StandValue = "阴性";
                            }
                            else if (standAnswerInfo["Part4"]["CB9_35"].TryParseToString() == "True")
                            {
                                scoreInfo.StandValue = "阳性";
                            }

                            if (viewModel.AnswerInfo.Part4.CB9_34 == "True")
                            {
                                scoreInfo.RealValue = "阴性";
                            }
                            else if (viewModel.AnswerInfo.Part4.CB9_35 == "True")
                            {
                                scoreInfo.RealValue = "阳性";
                            }
                        }

                        var thisApproval = approvals.FirstOrDefault(p => p.FieldName == fieldName && p.FieldPatient == fieldPatient);
                        if (thisApproval != null)
                        {
                            scoreInfo.Score = thisApproval.Score;
                            if (scoreInfo.StandValue != scoreInfo.RealValue)
                            {
                                scoreInfo.RealScore = thisApproval.Score;
                            }
                        }
                        // Value holds the lab's label itself rather than a GetValue() result.
                        scoreInfo.Value = scoreInfo.RealValue;
                    });


                    //预实考核不算分
                    fieldNameList = new List<string>() {
                    "Part6_W_ABO"
                    ,"Part6_W_KangYuanFenXing"
                    ,"Part6_W_RhD"
                    ,"Part6_Y_ABO"
                    ,"Part6_Y_KangYuanFenXing"
                    ,"Part6_Y_RhD"
                    ,"Part6_Z_ABO"
                    ,"Part6_Z_KangYuanFenXing"
                    ,"Part6_Z_RhD"
                    };
                    // When the standard lacks Part6 or one of these fields, StandValue is "", so
                    // all nine items still appear in Scores. These items get no approval, Score,
                    // RealValue or RealScore here.
                    var standAnswerInfo_Part6 = standAnswerInfo["Part6"] as JObject;
                    fieldNameList.ForEach(field =>
                    {
                        ScoreInfo scoreInfo = new ScoreInfo();
                        scoreInfo.Name = field;
                        Scores.Add(scoreInfo);
                        if (standAnswerInfo_Part6 == null || standAnswerInfo_Part6[field] == null)
                        {
                            scoreInfo.StandValue = "";
                        }
                        else
                        {
                            scoreInfo.StandValue = standAnswerInfo_Part6[field].ToString();
                        }
                    });

                }
            }
            #endregion

            // The raw JSON is dropped after parsing, so the model carries only AnswerInfo.
            // ToEntity rebuilds AnswerJSON from it.
            viewModel.AnswerJSON = "";

            return viewModel;
        }
        /// <summary>
        /// Turns a page model into the entity to save. A stored record found by Id keeps its stored
        /// values except for the fields set below. A new entity gets every same-named property of
        /// the model, and the same fields are then set on it.
        /// </summary>
        public static QCDistributionRegisterInfo ToEntity(QCDistributionRegisterInfoViewModel viewModel)
        {
            QCService qCService = PalGainEngine.Instance.Resolve<QCService>();
            var entity = qCService.GetQcDistributionRegisters().FirstOrDefault(p => p.Id == viewModel.Id);
            if (entity == null)
            {
                entity = new QCDistributionRegisterInfo();
                entity = ClassValueCopier.Mapper<QCDistributionRegisterInfo, QCDistributionRegisterInfoViewModel>(viewModel);
            }

            entity.ModifyTime = DateTime.Now;
            entity.IsSubmit = viewModel.IsSubmit;
            entity.SubmitUserNo = viewModel.SubmitUserNo;
            // Each submitted save moves SubmitTime to now, while FirstTimeSubmitTime is set once
            // and then kept across later saves. An unsubmitted save leaves both times as they
            // were.
            if (entity.IsSubmit)
            {
                entity.SubmitTime = DateTime.Now;
                if (!entity.FirstTimeSubmitTime.HasValue)
                {
                    entity.FirstTimeSubmitTime = entity.SubmitTime;
                }
            }
            // A missing AnswerInfo is replaced on the passed model itself, so the serializer below
            // always receives an object rather than null.
            if (viewModel.AnswerInfo == null)
            {
                viewModel.AnswerInfo = new AnswerInfoViewModel();
            }

            // A null EMSNo becomes "" and any other value is trimmed. " E123 " is stored as "E123"
            // and turns IsSendEMS on, while a blank number leaves IsSendEMS as it was.
            entity.EMSNo = viewModel.EMSNo == null ? "" : viewModel.EMSNo.Trim();
            if (entity.EMSNo.Length > 0)
            {
                entity.IsSendEMS = true;
            }
            entity.AnswerJSON = JsonHelper.JsonSerializer(viewModel.AnswerInfo);
            return entity;
        }
        /// <summary>
        /// Fills the stored registration (or a new one) with the matching properties of a lab
        /// request view, keeping its Id, and stamps it with the current time.
        /// </summary>
        public static QCDistributionRegisterInfo ToEntity(UserRequestViewModel viewModel)
        {
            QCDistributionRegisterInfo entity = null;
            if (viewModel.QCDistributionRegisterId == 0)
            {
                entity = new QCDistributionRegisterInfo();
            }
            QCService qCService = PalGainEngine.Instance.Resolve<QCService>();
            // Looks up the registration by QCDistributionRegisterId. A match is reused; with no
            // match a new entity is used, so the object created above is replaced either way.
            QCDistributionRegisterInfo oldEntity = qCService.GetQcDistributionRegisters().FirstOrDefault(p => p.Id == viewModel.QCDistributionRegisterId);
            if (oldEntity != null)
            {
                entity = oldEntity;
            }
            else
            {
                entity = new QCDistributionRegisterInfo();
            }

            // The copier may overwrite Id with a same-named value from the request view, so the
            // registration's Id is saved first and put back afterwards.
            int id = entity.Id;
            entity = ClassValueCopier.Mapper(entity, viewModel);
            entity.Id = id;

            entity.ModifyTime = DateTime.Now;

            return entity;
        }
    }
}
