namespace Eltatra.Models
{
    /// <summary>
    /// Control approach values stored inline in the owning row.
    /// </summary>
    public class PublicControlDeviceApproach : BaseModel
    {
        public virtual string Description { get; set; }
        public virtual decimal? Efficency { get; set; }
        public virtual decimal? Effect { get; set; }
        public virtual int? Year { get; set; }
    }
}
