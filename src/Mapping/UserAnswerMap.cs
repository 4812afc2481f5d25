/*
 * Maps SEC_USER_ANSWER rows onto UserAnswerModel. Each row is a question and answer text for the
 * user in SEC_USER_ID, with SEQ_NUM held as Index and END_DATE as EndDate.
 */
using System;
using System.Linq;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class UserAnswerMap : ClassMap<UserAnswerModel>
    {
        public UserAnswerMap()
        {
            Table("SEC_USER_ANSWER");
            this.Id(x => x.Id).Column("SEC_USER_ANSWER_ID");
            this.Map(x => x.UserId).Column("SEC_USER_ID");
            this.Map(x => x.Question).Column("QSTN_TXT");
            this.Map(x => x.Answer).Column("ANSWER_TXT");
            this.Map(x => x.Index).Column("SEQ_NUM");
            this.Map(x => x.EndDate).Column("END_DATE");
        }
    }
}
