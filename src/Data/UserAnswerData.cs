/*
 * Loads a user's answers in Index order and saves a list of answers on a session supplied by the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Eltatra.Controllers;
using Eltatra.Models;
using NHibernate;
using NHibernate.Linq;

namespace Eltatra.Data
{
    public class UserAnswerData : BaseData<UserAnswerModel>
    {
        public List<UserAnswerModel> GetByUserId(int userId)
        {
            return GetSession().Query<UserAnswerModel>().Where(d => d.UserId == userId).OrderBy(d => d.Index).ToList();
        }

        public void SaveUserAnswers(ISession session, int userId, List<UserAnswerModel> list)
        {
            foreach (UserAnswerModel ua in list)
            {
                // Saving stops at the first empty answer, so later entries are skipped even when
                // they are filled. A null answer is not equal to an empty string, so it is saved.
                if(ua.Answer == "")
                {
                    break;
                }
                
                session.Save(ua);
            }
        }
    }
}
