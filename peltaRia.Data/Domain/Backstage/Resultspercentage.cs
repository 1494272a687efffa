/*
 * Entity holding one scored result row for a QC distribution round: raw answers as strings per
 * section and patient, free-text dates and method details, and double scores for each section plus
 * totals. It links to QCDistribution and to a register row only through int Id columns with no
 * navigation properties, so any join is made by Id value.
 */
using System;
using PalGain.Core;
using System.ComponentModel.DataAnnotations;
namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 质控考核结果表
    /// </summary>
    public class Resultspercentage : BaseEntity
    {
        /// <summary>
        /// 质控分发方案Id
        /// </summary>
        public int QCDistributionId { get; set; }
       
        /// <summary>
        /// Register row Id, kept as a plain int, so nothing here ties it to a
        /// QCDistributionRegisterInfo row.
        /// </summary>
        public int QcDistributionRegisterId { get; set; }
        /// <summary>
        /// 提交时间
        /// </summary>
        public DateTime? SubmitTime { get; set; }

        /// <summary>
        /// Answers numbered 1 to 3 per section, like the three standard patients in
        /// StandAnswerInfo, but kept as strings rather than bool or int.
        /// </summary>
        public string Abo1 { get; set; }
        public string Abo2 { get; set; }
        public string Abo3 { get; set; }
        public string RH1 { get; set; }
        public string RH2 { get; set; }
        public string RH3 { get; set; }
        public string ZhiKang1 { get; set; }
        public string ZhiKang2 { get; set; }
        public string ZhiKang3 { get; set; }
        public string KangTiFilter1 { get; set; }
        public string KangTiFilter2 { get; set; }
        public string KangTiFilter3 { get; set; }
        public string KangTiIdentity1 { get; set; }
        public string KangTiIdentity2 { get; set; }
        public string KangTiIdentity3 { get; set; }
        /// <summary>
        /// Cross-match answers split by patient 1 to 3 and by W, Y and Z, as in StandAnswerInfo.
        /// </summary>
        public string JiaoChaPeiXing1W { get; set; }
        public string JiaoChaPeiXing1Y { get; set; }
        public string JiaoChaPeiXing1Z { get; set; }
        public string JiaoChaPeiXing2W { get; set; }
        public string JiaoChaPeiXing2Y { get; set; }
        public string JiaoChaPeiXing2Z { get; set; }
        public string JiaoChaPeiXing3W { get; set; }
        public string JiaoChaPeiXing3Y { get; set; }
        public string JiaoChaPeiXing3Z { get; set; }
        /// <summary>
        /// Dates are kept as strings, so their format is not checked; these columns are added by
        /// the CellNumber and res migrations.
        /// </summary>
        public string RevDate { get; set; }
        public string TestDate { get; set; }
        public string SampleQuality { get; set; }
        public string FinishDate { get; set; }
        public string laboratoryMethod { get; set; }
        public string Reagents { get; set; }
        public string CellNumber { get; set; }
        /// <summary>
        /// abo血型正反定型考核分数
        /// </summary>
        public double ABO_Score { get; set; }
        /// <summary>
        /// RH血型D定型考核分数
        /// </summary>
        public double RH_Score { get; set; }
        /// <summary>
        /// 抗体筛查、鉴定考核分数
        /// </summary>
        public double KangtiFilter_Score { get; set; }
        /// <summary>
        /// 抗体鉴定考核分数
        /// </summary>
        public double KangtiIdentity_Score { get; set; }
        /// <summary>
        /// 交叉配血考核分数
        /// </summary>
        public double JiaoChaPeiXing_Score { get; set; }
        /// <summary>
        /// 总分
        /// </summary>
        public double SumScore { get; set; }
        /// <summary>
        /// z分数
        /// </summary>
        public double ZValueScore { get; set; }
        /// <summary>
        /// 分析各实验室对项目的满意率横纵坐标分数
        /// </summary>
        public double SatisfiedScore { get; set; }
    }
}
