/*
 * Maps SEC_USER_PW rows onto SimplePasswordModel, each row linked to a user by its SEC_USER_ID
 * value, with the END_DATE column held as On.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PasswordMap : ClassMap<SimplePasswordModel>
    {
        public PasswordMap()
        {
            Table("SEC_USER_PW");
            Id(x => x.Id).Column("SEC_USER_PW_ID");
            this.Map(x => x.UserId).Column("SEC_USER_ID");
            this.Map(x => x.Password).Column("SEC_USER_PW_TXT");
            this.Map(x => x.On).Column("END_DATE");
        }
    }
}
