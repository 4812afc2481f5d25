namespace Eltatra.Models
{
    /// <summary>
    /// Id, identifier and description of an emission unit, for selection lists.
    /// </summary>
    public class SimpleEmissionUnit : BaseIdentityModel
    {
        public virtual string Identifier { get; set; }
        public virtual string Description { get; set; }
    }
}
