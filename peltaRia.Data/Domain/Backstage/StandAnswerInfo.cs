using PalGain.Core;
using System;

namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 标准答案实体对象
    /// </summary>
    public class StandAnswerInfo: BaseEntity
    {
        /// <summary>
        /// QC分发方案
        /// </summary>
        public QCDistribution QCDistInfo { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public int ProjectId { get; set; }
        /// <summary>
        /// 答案JSON
        /// </summary>
        public string AnswerData { get; set; }
        /// <summary>
        /// ABO_RhD 第一个标准患者答案
        /// </summary>
        public bool ABO_RhD_FirstPatient { get; set; }
        /// <summary>
        /// 交叉配合 W 第一个标准患者答案
        /// </summary>
        public bool CrossMatch_W_FirstPatient { get; set; }
        /// <summary>
        /// 抗体筛查 第一个标准患者答案
        /// </summary>
        public bool AntibodyScreening_FirstPatient { get; set; }
        /// <summary>
        /// 抗体鉴定 第一个标准患者答案
        /// </summary>
        public bool AntibodyIdentification_FirstPatient { get; set; }
        /// <summary>
        /// 答时间，末提交时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int AdminID { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdateDate { get; set; }
        /// <summary>
        /// 是否已经未提交，或修改
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// ABO_RhD 第二个标准患者答案
        /// </summary>
        public int ABO_RhD_SecPatient { get; set; }

        /// <summary>
        /// ABO_RhD 第三个标准患者答案
        /// </summary>
        public int ABO_RhD_ThdPatient { get; set; }

        /// <summary>
        /// 交叉配合 W 第二个标准患者答案
        /// </summary>
        public int CrossMatch_W_SecPatient { get; set; }

        /// <summary>
        /// 交叉配合 W  第三个标准患者答案
        /// </summary>
        public int CrossMatch_W_ThdPatient { get; set; }

        /// <summary>
        /// 交叉配合 Y 第一个标准患者答案
        /// </summary>
        public int CrossMatch_Y_FirstPatient { get; set; }

        /// <summary>
        /// 交叉配合 Y 第二个标准患者答案
        /// </summary>
        public int CrossMatch_Y_SecPatient { get; set; }

        /// <summary>
        /// 交叉配合 Y 第三个标准患者答案
        /// </summary>
        public int CrossMatch_Y_ThdPatient { get; set; }

        /// <summary>
        /// 交叉配合 Z 第一个标准患者答案
        /// </summary>
        public int CrossMatch_Z_FirstPatient { get; set; }

        /// <summary>
        /// 交叉配合 Z 第二个标准患者答案
        /// </summary>
        public int CrossMatch_Z_SecPatient { get; set; }

        /// <summary>
        /// 交叉配合 Z 第三个标准患者答案
        /// </summary>
        public int CrossMatch_Z_ThdPatient { get; set; }

        /// <summary>
        /// 抗体筛查 第二个标准患者答案
        /// </summary>
        public int AntibodyScreening_SecPatient { get; set; }

        /// <summary>
        /// 抗体筛查 第三个标准患者答案
        /// </summary>
        public int AntibodyScreening_ThdPatient { get; set; }

        /// <summary>
        /// 抗体鉴定 第二个标准患者答案
        /// </summary>
        public int AntibodyIdentification_SecPatient { get; set; }

        /// <summary>
        /// 抗体鉴定 第三个标准患者答案
        /// </summary>
        public int AntibodyIdentification_ThdPatient { get; set; }
    }
}
