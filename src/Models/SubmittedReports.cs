namespace Eltatra.Models
{
    /// <summary>
    /// Submitted reports summary.
    /// </summary>
    public class SubmittedReports : BaseIdentityModel
    {
    }
}
