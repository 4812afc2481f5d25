/*
 * Comment linked to its release point by an integer id.
 */
namespace Eltatra.Models
{
    #region Delegates

    #endregion

    #region Exported Classes

    public class AgencyReleasePointComment : Comment
    {
        #region Events
        #endregion

        #region Private Fields

        /// <summary>
        /// Id of the owning release point. It stays 0 until assigned, and nothing here checks that
        /// the id exists.
        /// </summary>
        private int _releasePointId;

        #endregion

        #region Public Properties

        public virtual int ReleasePointId
        {
            get { return _releasePointId; }
            set { _releasePointId = value; }
        }

        #endregion

        #region Constructors

        public AgencyReleasePointComment()
        {
        }

        #endregion
    }

    #endregion
}
