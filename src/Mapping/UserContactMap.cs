/*
 * Maps SEC_USER_CNTCT rows onto UserContactModel: one contact method type and value per row, tied
 * to a user by SEC_USER_ID, with SEQ_NUM held as Index.
 */
using System;
using System.Linq;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class UserContactMap : ClassMap<UserContactModel>
    {
        public UserContactMap()
        {
            Table("SEC_USER_CNTCT");
            this.Id(x => x.Id).Column("SEC_USER_CNTCT_ID");
            this.Map(x => x.UserId).Column("SEC_USER_ID");
            this.Map(x => x.Type).Column("CNTCT_MTHD_TYPE");
            this.Map(x => x.Value).Column("CNTCT_VAL");
            this.Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
