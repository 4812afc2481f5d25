/*
 * Maps GeographicLocation as a reusable component. Its coordinates, UTM values, collection date
 * and three lookup codes are stored as columns of the owning table. The codes are plain values,
 * not entity references, so loading a location does not join the lookup tables.
 */
using System.ComponentModel.DataAnnotations;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class LocationMap:ComponentMap<GeographicLocation>
    {
        public LocationMap()
        {
            Map(c => c.Latitude).Column("LAT_MEAS");
            Map(c => c.Longitude).Column("LONG_MEAS");
            Map(c => c.UtmEast).Column("UTM_EASTING");
            Map(c => c.UtmNorth).Column("UTM_NORTHING");
            Map(c => c.UtmZone).Column("UTM_ZONE");
            Map(c => c.CollectionTime).Column("DATA_COLL_DATE");
            Map(c => c.ReferencePointCode).Column("E_GEO_REF_PT_CD");
            Map(c => c.CollectionMethodCode).Column("E_HORZ_COLL_MTHD_CD");
            Map(c => c.ReferenceSystemCode).Column("E_HORZ_REF_DATUM_CD");
        }
    }
}
