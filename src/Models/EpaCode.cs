namespace Eltatra.Models
{
    /// <summary>
    /// EPA code of a code list row and the last inventory year it is valid for.
    /// </summary>
    public class EpaCode : BaseModel
    {
        public virtual string Value { get; set; }
        public virtual int? Year { get; set; }
    }
}
