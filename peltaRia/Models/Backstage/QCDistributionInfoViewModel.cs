/*
 * Maps quality-control distribution entities to view models and back. FromEntity copies fields and
 * formats dates, and ToList returns the 100 newest distributions by descending Id.
 * ToEntityForAnswerInfo stores the answer model as JSON on the loaded entity. ToEntity copies
 * edited fields onto a stored or new entity and saves or deletes its lab registrations as it goes.
 * Entities are looked up through the resolved QCService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PalGain.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Data.Domain.Account;
using peltaRia.Service.QC;
using BatchService.Framework.Utility;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// 质控发放
    /// </summary>
    public class QCDistributionInfoViewModel
    {
        public int Id { get; set; }

        public string DistNo { get; set; }

        public DateTime? IssuedDate { get; set; }

        public DateTime? CloseDate { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string Remark { get; set; }

        public string IssuedDateString { get; set; }

        public string CloseDateString { get; set; }

        public int UsedLabCount { get; set; }

        public List<QCDistributionRegisterInfoViewModel> LabList { get; set; }

        public int CurrentPageIndex { get; set; }

        public int LastPageIndex { get; set; }
        /// <summary>
        /// 与该质控发放关联的   查询或保存的答案
        /// </summary>
        public AnswerInfoViewModel AnswerInfo { get; set; }

        public string AnswerJSON { get; set; }

        /// <summary>
        /// 获取所有质控实验室是否已全部提交
        /// </summary>
        public bool IsSubmitAll { get; set; }

        /// <summary>
        /// A null date formats as DateTime.MinValue, so the string reads 0001-01-01. UsedLabCount
        /// counts only registers with a ProjectId of 4 or less, and is 0 when the register
        /// collection is null.
        /// </summary>
        public static QCDistributionInfoViewModel FromEntity(QCDistribution entity)
        {
            QCDistributionInfoViewModel viewModel = new QCDistributionInfoViewModel
            {
                Id = entity.Id,
                DistNo = entity.DistNo,
                Remark = entity.Remark,
                CloseDate = entity.CloseDate,
                IssuedDate = entity.IssuedDate,
                IssuedDateString = entity.IssuedDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                CloseDateString = entity.CloseDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                UsedLabCount = entity.QCDistributionRegisters != null ? entity.QCDistributionRegisters.Where(p=>p.ProjectId <=4).Count() : 0,
                ModifyDate = entity.ModifyDate.GetValueOrDefault(),
                AnswerJSON = entity.AnswerJSON,
                IsSubmitAll=entity.IsAllSubmit,
            };
            return viewModel;
        }

        /// <summary>
        /// The round with one page of the approved labs, as the distribution page lists them.
        /// </summary>
        public static QCDistributionInfoViewModel FromEntity(QCDistribution entity, int currentPageIndex, int maxItemCount)
        {
            // Only entity.Id is passed on, so the page model works from the id and not from the
            // fields of the given entity.
            return new QCDistributionPageViewModel(entity.Id, currentPageIndex, maxItemCount).CurrentQCDistribution;
        }

        public static List<QCDistributionInfoViewModel> ToList()
        {
            int count = 100;
            // Newest first by Id, capped at count (100).
            var list = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().OrderByDescending(p => p.Id).Take(count).ToList();

            return list.Select(p => FromEntity(p)).ToList();
        }

        public static QCDistribution ToEntityForAnswerInfo(QCDistributionInfoViewModel viewModel)
        {
            // viewModel.Id must match a stored distribution, since entity is dereferenced below.
            QCDistribution entity = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().FirstOrDefault(p => p.Id == viewModel.Id);
            // A missing AnswerInfo is replaced on the view model itself, so an empty answer object
            // is serialized instead of null.
            if (viewModel.AnswerInfo == null)
            {
                viewModel.AnswerInfo = new AnswerInfoViewModel();
            }
            entity.AnswerJSON = JsonHelper.JsonSerializer(viewModel.AnswerInfo);
            return entity;
        }

        public static QCDistribution ToEntity(QCDistributionInfoViewModel viewModel)
        {
            QCDistribution entity = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().FirstOrDefault(p => p.Id == viewModel.Id);

            if (entity == null)
            {
                entity = new QCDistribution();
            }
            // Null dates keep the stored values, while DistNo and Remark are always overwritten,
            // even with null.
            if (viewModel.CloseDate != null)
            {
                entity.CloseDate = viewModel.CloseDate;
            }
            if (viewModel.IssuedDate != null)
            {
                entity.IssuedDate = viewModel.IssuedDate;
            }
            entity.DistNo = viewModel.DistNo;
            entity.Remark = viewModel.Remark;
            entity.ModifyDate = DateTime.Now;

            // Registrations are saved or deleted through QCService right here, while this method
            // does not save the returned entity itself. QCDistributionId comes from viewModel.Id,
            // not from the entity.
            if (viewModel.LabList != null && viewModel.LabList.Count > 0)
            {
                viewModel.LabList.ForEach(x =>
                {
                    QCDistributionRegisterInfo current = QCDistributionRegisterInfoViewModel.ToEntity(x);
                    current.QCDistributionId = viewModel.Id;
                    current.LabId = x.LabId;
                    current.ProjectId = x.ProjectId;
                    // Selected rows are saved with their IsCharged flag; an unselected row deletes
                    // the stored register with the same Id, if there is one.
                    if (x.IsSelected == true)
                    {
                        current.IsCharged = x.IsCharged;
                        PalGainEngine.Instance.Resolve<QCService>().SaveQcDistributionRegister(current);
                    }
                    else
                    {
                        QCDistributionRegisterInfo stored = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributionRegisters().FirstOrDefault(p => p.Id == x.Id);
                        if (stored != null)
                        {
                            PalGainEngine.Instance.Resolve<QCService>().DeleteQcDistributionRegister(stored);
                        }
                    }
                });
            }

            return entity;
        }
    }
}
