namespace Eltatra.Models
{
    /// <summary>
    /// Program system whose identifiers a facility can carry (A_PROG_SYS), keyed by its code.
    /// </summary>
    public class ProgramSystem : BaseIdentityModel
    {
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }
        public virtual EpaCode Epa { get; set; }
    }
}
