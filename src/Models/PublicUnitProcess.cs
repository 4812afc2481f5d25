namespace Eltatra.Models
{
    /// <summary>
    /// Unit process of a facility report; IsAdd is 1 for a process added in the report.
    /// </summary>
    public class PublicUnitProcess : UnitProcess
    {
        public virtual decimal IsAdd { get; set; }

        public PublicUnitProcess()
        {
        }

        public PublicUnitProcess(UnitProcessListItem listItem)
            : base(listItem)
        {
        }
    }
}
