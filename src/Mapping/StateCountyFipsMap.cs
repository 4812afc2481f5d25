/*
 * Maps state and county FIPS lookup rows from E_ST_CNTY_FIPS, keyed by a code the application
 * assigns. Each row holds the state and county codes, county name and type, postal state code and
 * an Epa component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class StateCountyFipsMap : ClassMap<StateCountyFips>
    {
        public StateCountyFipsMap()
        {
            Table("E_ST_CNTY_FIPS");
            Id(x => x.Code).Column("E_ST_CNTY_FIPS_CD").GeneratedBy.Assigned();
            Map(x => x.FipsStateCode).Column("FIPS_ST_CD");
            Map(x => x.FipsCountyCode).Column("FIPS_CNTY_CD");
            Map(x => x.CountyName).Column("CNTY_NAME");
            Map(x => x.CountyType).Column("CNTY_TYPE");
            Map(x => x.PostalStateCode).Column("POST_ST_CD");
            Component(x => x.Epa);
        }
    }
}
