/*
 * Release point that adds lists of identifiers and master-record comments and unmapped custom
 * field values. It reports master status by reading it from its facility.
 */
using System.Collections.Generic;
using Eltatra.Models.CustomFields;

namespace Eltatra.Models
{
    #region Delegates

    #endregion

    #region Exported Classes

    public class AgencyReleasePoint : ReleasePoint
    {
        #region Events
        #endregion

        #region Private Fields

        /// <summary>
        /// This starts as an empty list from the constructor, but the setter accepts null, so a
        /// caller can clear it.
        /// </summary>
        private IList<Identifier> _identifiers;
        private IList<Comment> _masterRecordComments;

        #endregion

        #region Public Properties

        public virtual IList<Identifier> Identifiers
        {
            get { return _identifiers; }
            set { _identifiers = value; }
        }

        public virtual IList<Comment> MasterRecordComments
        {
            get { return _masterRecordComments; }
            set { _masterRecordComments = value; }
        }

        /// <summary>
        /// Custom field values of the release point; filled by the service, not mapped.
        /// </summary>
        public virtual List<AgencyReleasePointCustomFieldValue> CustomFieldValues { get; set; }

        /// <summary>
        /// True only when Facility is an AgencyFacilityModel whose IsMaster is true. A null
        /// facility or a facility of any other type yields false.
        /// </summary>
        public virtual bool IsMaster
        {
            get
            {
                if (Facility != null && Facility is AgencyFacilityModel)
                    return ((AgencyFacilityModel)Facility).IsMaster;

                return false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both lists start empty, so callers can add to them at once. CustomFieldValues stays null
        /// until it is set.
        /// </summary>
        public AgencyReleasePoint()
        {
            MasterRecordComments = new List<Comment>();
            Identifiers = new List<Identifier>();
        }

        #endregion
    }

    #endregion
}
