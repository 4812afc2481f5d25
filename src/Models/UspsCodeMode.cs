namespace Eltatra.Models
{
    /// <summary>
    /// Postal state code list (A_ST_CD), keyed by its code.
    /// </summary>
    public class UspsCodeMode : BaseIdentityModel
    {
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
    }
}
