/*
 * Contact-method models that carry a user id on top of the shared contact model; the agency type
 * is a concrete, otherwise empty subclass.
 */
using FluentNHibernate.Mapping;

namespace Eltatra.Models
{
    public abstract class FacilityContactMethodModel : ContactModel, IContactModel
    {
        private int _userId;
        public virtual int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
    }
    
    public class AgencyContactMethod : FacilityContactMethodModel
    {
        #region Constructors
        public AgencyContactMethod()
        {
            
        }
        #endregion
    }
}
