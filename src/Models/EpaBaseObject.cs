namespace Eltatra.Models
{
    /// <summary>
    /// Base of the EPA reference list models: a code (the key), its description and the EPA code.
    /// </summary>
    public abstract class EpaBaseObject : BaseIdentityModel
    {
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
        public virtual EpaCode Epa { get; set; }
    }
}
