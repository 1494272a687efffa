/*
 * Converts between ApprovalInfo entities and this flat view model with the Mapper extension.
 * FromEntity maps outward only. ToEntity looks up the stored approval by Id through QCService,
 * starts a new ApprovalInfo when none matches, and copies the view model's values onto it.
 */
using BatchService.Framework.Utility;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using PalGain.Core;
using System.Linq;
using System.Web;

namespace peltaRia.Models.Backstage
{
	public class ApprovalInfoViewModel
	{
		public int Id { get; set; }
		public string FieldName { get; set; }
		public string FieldPatient { get; set; }
		public string FieldValue { get; set; }
		public double Score { get; set; }
		public int QCDistributionID { get; set; }
		public string FieldDescription { get; set; }
		public bool IsComplex { get; set; }
        public string ElementNameInHtml { get; set; }

        public static ApprovalInfoViewModel FromEntity(ApprovalInfo entity)
		{
			var model = entity.Mapper<ApprovalInfoViewModel, ApprovalInfo>();
			return model;
		}

		public static ApprovalInfo ToEntity(ApprovalInfoViewModel viewModel)
		{
			var svc = PalGainEngine.Instance.Resolve<QCService>();
			// An Id with no stored match, such as 0, gives null here and leads to a fresh entity.
			var entity = svc.GetApprovals().Where(p => p.Id == viewModel.Id).FirstOrDefault();
			if (entity == null)
			{
				entity = new ApprovalInfo();
			}
			entity = entity.Mapper<ApprovalInfo, ApprovalInfoViewModel>(viewModel);
			return entity;
		}
	}
}
