using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// A facility contact person together with the person's contact methods.
    /// </summary>
    public class FacilityContact : BaseModel
    {
        public virtual FacilityContactModel Person { get; set; }
        public virtual List<FacilityContactMethodModel> Contacts { get; set; }

        /// <summary>
        /// Id of the stored person, 0 when there is none.
        /// </summary>
        public virtual int Id
        {
            get { return Person != null ? Person.Id : 0; }
        }

        /// <summary>
        /// True when a stored person stands behind the contact.
        /// </summary>
        public virtual bool HasData
        {
            get { return Person != null && Person.Id > 0; }
        }

        public FacilityContact()
        {
            Contacts = new List<FacilityContactMethodModel>();
        }

        /// <summary>
        /// Wraps the person, which may be null when the facility has no such contact.
        /// </summary>
        public FacilityContact(FacilityContactModel person)
            : this()
        {
            Person = person;
        }
    }
}
