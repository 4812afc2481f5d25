namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Calculation parameter types.
    /// </summary>
    public class EpaProcessEmissionCalculationParameterType : EpaBaseObject
    {
    }
}
