/*
 * Identifier linked to its release point by an integer id.
 */
namespace Eltatra.Models
{
    #region Delegates

    #endregion

    #region Exported Classes

    public class AgencyReleasePointIdentifier : Identifier
    {
        #region Private Fields

        /// <summary>
        /// Id of the owning release point. It is 0 until assigned and is not validated here.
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

        public AgencyReleasePointIdentifier()
        {
        }

        #endregion
    }

    #endregion
}
