namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Release point types.
    /// </summary>
    public class EpaReleasePointType : EpaBaseObject
    {
    }
}
