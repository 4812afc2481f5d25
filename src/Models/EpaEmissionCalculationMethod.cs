namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Emission calculation methods.
    /// </summary>
    public class EpaEmissionCalculationMethod : EpaBaseObject
    {
    }
}
