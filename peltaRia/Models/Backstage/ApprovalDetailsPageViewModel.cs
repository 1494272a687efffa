/*
 * Builds the data behind an approval details page for one QC distribution. It resolves QCService
 * from the engine, reads that distribution's number, and maps its approvals through
 * ApprovalInfoViewModel.FromEntity. It also lists every other distribution as Id/number pairs as
 * import sources and preselects the first one. The parameterless constructor leaves every property
 * at its default, with the lists null.
 */
using BatchService.Framework.Utility;
using PalGain.Core;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace peltaRia.Models.Backstage
{
	public class ApprovalDetailsPageViewModel
	{
		public class NameValues
		{
			public int Id { get; set; }
			public string Value { get; set; }
		}

		public ApprovalDetailsPageViewModel(int qcDistributionId)
		{
			var svc = PalGainEngine.Instance.Resolve<QCService>();
			this.qcDistributionId = qcDistributionId;
            // The id must match an existing distribution, because FirstOrDefault yields null when
            // none matches and reading DistNo then throws.
            this.qcDistributionNo = svc.GetQcDistributions().Where(p => p.Id == qcDistributionId).FirstOrDefault().DistNo;
			this.Approvals = svc.GetApprovals().Where(p => p.QCDistributionID == qcDistributionId).ToList().Select(p => ApprovalInfoViewModel.FromEntity(p)).ToList();
			if (this.Approvals == null)
			{
				this.Approvals = new List<ApprovalInfoViewModel>();
			}

			// get other qc distribution list
			this.QCDistributionList = new List<NameValues>();
			svc.GetQcDistributions().Where(p => p.Id != qcDistributionId).ToList().Select(p => new { p.Id, p.DistNo }).ToList().ForEach(x =>
			{
				this.QCDistributionList.Add(new NameValues
				{
					Id = x.Id,
					Value = x.DistNo
				});
			});

			if (this.QCDistributionList.Count > 0)
			{
				// The first other distribution is the default import choice; with no other
				// distributions, ImportQCDistributionId stays 0.
				this.ImportQCDistributionId = this.QCDistributionList[0].Id;
			}
		}

		public ApprovalDetailsPageViewModel() { }

		public List<ApprovalInfoViewModel> Approvals { get; set; }
		public int qcDistributionId { get; set; }
		public string qcDistributionNo { get; set; }

		// other QC distributions for import
		public List<NameValues> QCDistributionList { get; set; }
		public int ImportQCDistributionId { get; set; }
	}
}
