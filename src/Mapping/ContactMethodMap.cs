/*
 * Maps the id, contact key, type, value and sequence columns shared by contact-method maps. A
 * subclass only has to name the table.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class ContactMethodMap<T> : ClassMap<T> where T : FacilityContactMethodModel
    {
        public ContactMethodMap()
        {
            Id(x => x.Id).Column("CNTCT_MTHD_ID");
            Map(x => x.UserId).Column("FAC_CNTCT_ID");
            Map(x => x.Type).Column("CNTCT_MTHD_TYPE");
            Map(x => x.Value).Column("CNTCT_MTHD_VAL");
            Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
