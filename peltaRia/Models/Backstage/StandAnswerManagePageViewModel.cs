/*
 * Holds the state for a standard-answer management page: the distributions returned by
 * QCDistributionInfoViewModel.ToList, plus a current selection.
 */
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using PalGain.Core;
using System.Collections.Generic;
using System.Linq;

namespace peltaRia.Models.Backstage
{
    public class StandAnswerManagePageViewModel
    {
        public StandAnswerManagePageViewModel()
        {
            QcDistributions = QCDistributionInfoViewModel.ToList();
            // The current selection starts as a blank instance rather than null.
            CurrentQcDistribution = new QCDistributionInfoViewModel();
        }
       
        public List<QCDistributionInfoViewModel> QcDistributions { get; set; }
        public QCDistributionInfoViewModel CurrentQcDistribution { get; set; }
    }
}
