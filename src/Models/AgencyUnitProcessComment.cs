/*
 * Comment linked to its unit process by an integer id.
 */
namespace Eltatra.Models
{
    #region Delegates

    #endregion

    #region Exported Classes

    public class AgencyUnitProcessComment : Comment
    {
        #region Events
        #endregion

        #region Private Fields

        /// <summary>
        /// Id of the owning unit process. It is 0 until assigned and is not validated here.
        /// </summary>
        private int _unitProcessId;

        #endregion

        #region Public Properties

        public virtual int UnitProcessId
        {
            get { return _unitProcessId; }
            set { _unitProcessId = value; }
        }

        #endregion

        #region Constructors

        public AgencyUnitProcessComment()
        {
        }

        #endregion
    }

    #endregion
}
