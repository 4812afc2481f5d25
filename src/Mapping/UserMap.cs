/*
 * Maps SEC_USER rows onto UserModel: the user's name and status fields, the electronic-signature
 * flag, the last login date, and the counts of failed password and security-answer attempts.
 */
using System;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class UserMap : ClassMap<UserModel>
    {
        public UserMap()
        {
            Table("SEC_USER");
            this.Id(x => x.Id).Column("SEC_USER_ID");
            // Email is stored in the USER_NAME column, so a query on that column goes through this
            // property.
            this.Map(x => x.Email).Column("USER_NAME");
            this.Map(x => x.Status).Column("USER_STAT");
            this.Map(x => x.Type).Column("USER_TYPE");
            this.Map(x => x.FullName).Column("USER_FULL_NAME");
            this.Map(x => x.Title).Column("USER_TITLE");
            this.Map(x => x.Org).Column("USER_ORG");
            this.Map(x => x.IsElectronicSigVerified).Column("VERF_ELEC_SIG_IND");
            // Nullable marks LAST_LOGIN_DATE as optional, so a user row can exist without a login
            // date.
            this.Map(x => x.LastLogin).Column("LAST_LOGIN_DATE").Nullable();
            this.Map(x => x.FailedPasswordAttemptCount).Column("FAILED_PW_COUNT");
            this.Map(x => x.FailedSecurityQuestionAnswerCount).Column("FAILED_SEC_ANS_COUNT");
        }
    }
}
