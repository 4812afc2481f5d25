/*
 * Declares a service that saves report attachment details and exposes two settable attachment
 * data-access properties.
 */
using Eltatra.Data;
using Eltatra.Models;

namespace Eltatra.Service {
	public interface IReportAttachmentService : IBaseService {
		void Init();
		IReportAttachmentData ReportAttachmentData { get; set; }
		IReportAttachmentDetailData ReportAttachmentDetailData { get; set; }
		void Save(IReportAttachmentDetail model);
	}
}
