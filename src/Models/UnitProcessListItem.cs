namespace Eltatra.Models
{
    /// <summary>
    /// One row of a unit process list, with its emission unit.
    /// </summary>
    public class UnitProcessListItem : ListItemModel
    {
        public virtual EmissionUnitListItem EmissionUnit { get; set; }
        public virtual EpaUnitProcessClass Scc { get; set; }
    }
}
