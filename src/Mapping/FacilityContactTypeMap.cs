/*
 * Maps P_FAC_CNTCT rows onto PublicFacilityContactModel, one named contact of a given type per
 * row.
 */
using System;
using System.Linq;
using Eltatra.Models;
using FluentNHibernate.Mapping;

namespace Eltatra.Mapping
{
    public class FacilityContactTypeMap : ClassMap<PublicFacilityContactModel>
    {
        public FacilityContactTypeMap()
        {
            Table("P_FAC_CNTCT");
            this.Id(x => x.Id).Column("FAC_CNTCT_ID");
            // FacilityId is a plain value rather than a reference, so loading a contact does not
            // load its facility.
            this.Map(x => x.FacilityId).Column("FAC_SITE_ID");
            this.Map(x => x.Type).Column("CNTCT_TYPE");
            this.Map(x => x.Name).Column("CNTCT_FULL_NAME");
            this.Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
