/*
 * Wraps a facility that is being added and exposes its first identifier and first comment as flat
 * string properties for a form. The constructor that takes a user id creates a new facility marked
 * as master.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Eltatra.Models;


namespace Eltatra.ViewModels {
    public class FacilityAddView : BaseViewModel {
        private AgencyFacilityModel _Facility;
        private int _UserId;

        public virtual AgencyFacilityModel Facility {
            get { return _Facility; }
            set { _Facility = value; }
        }

        /// <summary>
        /// The getter returns the text of the first identifier, or null when there is none. Values
        /// assigned to this property are ignored.
        /// </summary>
        public String FacilityAgencyId {
            get {
                if (Facility.Identifiers.FirstOrDefault() != null)
                    return Facility.Identifiers.FirstOrDefault().IdentifierText;
                return null;
            }
            set {

            }
        }

        public String FacilityComments {
            get {
                if (Facility.Comments.FirstOrDefault() != null)
                    return Facility.Comments.FirstOrDefault().Text;
                return null;
            }

            // Replaces the whole comment list with one new comment that carries the facility id,
            // the current time and UserId. UserId is read at the moment of assignment, so it must
            // already be set.
            set {
                Facility.Comments = new System.Collections.Generic.List<Comment>();
                var aComment = new AgencyFacilityCommentModel(Facility.Id, DateTime.Now, value, UserId);
                Facility.Comments.Add(aComment);
            }
        }

        public int UserId
        {
            get { return _UserId; }
            set { _UserId = value; }
        }

        /// <summary>
        /// The parameterless constructor leaves Facility null. Facility must be assigned before the
        /// string properties are read or set.
        /// </summary>
        public FacilityAddView() {}

        public FacilityAddView(int userId) {
            Facility = new AgencyFacilityModel();
            UserId = userId;
            Facility.IsMaster = true;
        }

    }
}
