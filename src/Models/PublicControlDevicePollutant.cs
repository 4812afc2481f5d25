namespace Eltatra.Models
{
    /// <summary>
    /// Pollutant controlled by a device of a facility report.
    /// </summary>
    public class PublicControlDevicePollutant : ControlDevicePollutant
    {
    }
}
