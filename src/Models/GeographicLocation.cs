using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Location of a facility or release point, as latitude/longitude and UTM, with how and
    /// against what it was measured.
    /// </summary>
    [Serializable]
    public class GeographicLocation : BaseModel
    {
        public virtual decimal? Latitude { get; set; }
        public virtual decimal? Longitude { get; set; }
        public virtual decimal? UtmEast { get; set; }
        public virtual decimal? UtmNorth { get; set; }
        public virtual string UtmZone { get; set; }
        public virtual DateTime? CollectionTime { get; set; }

        public virtual string ReferencePointCode { get; set; }
        public virtual string CollectionMethodCode { get; set; }
        public virtual string ReferenceSystemCode { get; set; }

        public virtual SimpleLookupItem ReferencePoint { get; set; }
        public virtual SimpleLookupItem CollectionMethod { get; set; }
        public virtual SimpleLookupItem ReferenceSystem { get; set; }
    }
}
