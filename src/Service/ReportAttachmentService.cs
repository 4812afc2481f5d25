using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.Service
{
    public abstract class ReportAttachmentService : BaseService, IReportAttachmentService
    {
        //********************************************************
        // Dependency Injections
        //********************************************************
        public IReportAttachmentData ReportAttachmentData { get; set; }
        public IReportAttachmentDetailData ReportAttachmentDetailData { get; set; }

        /// <summary>
        /// Default init method for all classes that extend BaseService.  Used to check for a valid state.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when any dependency is not set</exception>
        public override void Init()
        {
            base.Init();
            // Both data dependencies must be injected. Init fails with ArgumentNullException
            // before the service is used if either one is missing.
            ArgumentValidationUtility.ThrowOnNull(this.ReportAttachmentData, "ReportAttachmentData");
            ArgumentValidationUtility.ThrowOnNull(this.ReportAttachmentDetailData, "ReportAttachmentDetailData");
        }

        public abstract void Save(IReportAttachmentDetail model);
    }
}
