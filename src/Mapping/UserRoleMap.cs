/*
 * Maps SEC_USER_ROLE rows onto UserRoleModel, each row naming one role for a user.
 */
using System;
using FluentNHibernate.Mapping;
using Eltatra.Models;


namespace Eltatra.Mapping
{
    public class UserRoleMap : ClassMap<UserRoleModel>
    {
        public UserRoleMap()
        {
            Table("SEC_USER_ROLE");
            this.Id(x => x.Id).Column("SEC_USER_ROLE_ID");
            // FAC_SITE_ID is declared nullable, so a role row need not be tied to a facility.
            this.Map(x => x.FacilityId).Column("FAC_SITE_ID").Nullable();
            this.Map(x => x.UserId).Column("SEC_USER_ID");
            this.Map(x => x.Role).Column("ROLE_NAME");
        }
    }
}
