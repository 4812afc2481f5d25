/*
 * Loads a user's contacts in Index order and replaces the whole set on a session supplied by the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Eltatra.Data;
using Eltatra.Models;
using NHibernate;
using NHibernate.Linq;

namespace Eltatra.Data
{
    public class UserContactData : BaseData<UserContactModel> 
    {
        public List<UserContactModel> GetByUserId(int userId)
        {
            return GetSession().Query<UserContactModel>().Where(d => d.UserId == userId).OrderBy(d => d.Index).ToList();
        }


        public void SaveUserContacts(ISession session, int userId, List<UserContactModel> list)
        {
            //Query to delete user contacts
            session.CreateSQLQuery("DELETE FROM SEC_USER_CNTCT WHERE SEC_USER_ID=:userId").SetInt32("userId", userId).ExecuteUpdate();

            // After the delete, each contact is stamped with the userId and saved, so the list
            // becomes the user's full contact set. An empty list leaves the user with no contacts.
            foreach(UserContactModel uc in list)
            {
                uc.UserId = userId;
                session.Save(uc);
            }            
        }
    }
}
