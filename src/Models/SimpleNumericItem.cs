namespace Eltatra.Models
{
    /// <summary>
    /// Id and number pair read from native SQL, e.g. a report and its year.
    /// </summary>
    public class SimpleNumericItem : BaseIdentityModel
    {
        public virtual int Number { get; set; }
    }
}
