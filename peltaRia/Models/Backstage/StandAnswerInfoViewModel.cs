/*
 * Carries a standard answer record for one QC distribution and project: raw AnswerData, audit
 * fields, and one value per test and patient, with the first-patient values typed bool and the
 * second and third typed int. FromEntity builds it from a StandAnswerInfo through the Mapper
 * extension.
 */
using peltaRia.Data.Domain.Backstage;
using BatchService.Framework.Utility;
using System;

namespace peltaRia.Models.Backstage
{
    public class StandAnswerInfoViewModel
    {
            
        public int Id { get; set; }

        public QCDistribution QCDistInfo { get; set; }
        public int ProjectId { get; set; }
        public string AnswerData { get; set; }

        /// <summary>
        /// The four _FirstPatient fields are bool, while every _SecPatient and _ThdPatient field is
        /// int, so code reading a whole row has to handle both types.
        /// </summary>
        public bool ABO_RhD_FirstPatient { get; set; }
        public bool CrossMatch_W_FirstPatient { get; set; }
        public bool AntibodyScreening_FirstPatient { get; set; }
        public bool AntibodyIdentification_FirstPatient { get; set; }

        /// <summary>
        /// CreateDate and UpdateDate are nullable, so either can be absent.
        /// </summary>
        public DateTime? CreateDate { get; set; }

        public int AdminID { get; set; }

        public DateTime? UpdateDate { get; set; }

        public bool IsRead { get; set; }

        public int ABO_RhD_SecPatient { get; set; }
        public int ABO_RhD_ThdPatient { get; set; }
        public int CrossMatch_W_SecPatient { get; set; }
        public int CrossMatch_W_ThdPatient { get; set; }
        public int CrossMatch_Y_FirstPatient { get; set; }
        public int CrossMatch_Y_SecPatient { get; set; }
        public int CrossMatch_Y_ThdPatient { get; set; }
        public int CrossMatch_Z_FirstPatient { get; set; }
        public int CrossMatch_Z_SecPatient { get; set; }
        public int CrossMatch_Z_ThdPatient { get; set; }
        public int AntibodyScreening_SecPatient { get; set; }
        public int AntibodyScreening_ThdPatient { get; set; }
        public int AntibodyIdentification_SecPatient { get; set; }
        public int AntibodyIdentification_ThdPatient { get; set; }
        /// <summary>
        /// Mapping is delegated to the generic Mapper extension with the target type first; which
        /// properties carry over is decided there.
        /// </summary>
        public static StandAnswerInfoViewModel FromEntity(StandAnswerInfo entity)
        {
            var model = entity.Mapper<StandAnswerInfoViewModel, StandAnswerInfo>();
            return model;
        }
        public static StandAnswerInfo ToEntity(StandAnswerInfoViewModel viewModel)
        {
            StandAnswerInfo info = null;
            return info;
        }

    }
}
