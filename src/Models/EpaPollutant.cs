/*
 * Pollutant code list row; adds type, category name, SRS identifier, MapTo and regulation name to
 * the inherited code, description and EPA code.
 */
namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Pollutants.
    /// </summary>
    public class EpaPollutant : EpaBaseObject
    {
        public virtual string PollutantType { get; set; }
        public virtual string PollutantCategoryName { get; set; }
        public virtual string SrsIdentifier { get; set; }
        public virtual string MapTo { get; set; }
        public virtual string EpaRegulationName { get; set; }
    }
}
