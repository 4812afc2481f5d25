namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Calculation material types.
    /// </summary>
    public class EpaProcessEmissionCalculationMaterialType : EpaBaseObject
    {
    }
}
