using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Record of one submission of inventory data to the EPA node; Status follows the node's
    /// transaction status.
    /// </summary>
    public class EisSubmission : BaseIdentityModel
    {
        public virtual string Type { get; set; }
        public virtual string Status { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual string AuthorName { get; set; }
        public virtual string OrganizationName { get; set; }
        public virtual string DataCategory { get; set; }
        public virtual string ReportPeriodTypeCode { get; set; }
        public virtual int ReportYear { get; set; }
        public virtual string NodeEndpointUrl { get; set; }
        public virtual string TransactionId { get; set; }
        public virtual byte[] GeneratedXmlZip { get; set; }
    }
}
