namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Emission operating types.
    /// </summary>
    public class EpaEmissionOperatingType : EpaBaseObject
    {
    }
}
