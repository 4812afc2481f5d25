namespace Eltatra.Models
{
    /// <summary>
    /// Page a unit process screen is opened from.
    /// </summary>
    public enum PageDisplayType
    {
        EmissionUnit,
        UnitProcess
    }
}
