#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for CommentData
    /// </summary>
    public interface ICommentData
    {
        #region Methods

        /// <summary>
        /// Deletes all instances of Comment containing the given release point id.
        /// </summary>
        /// <param name="releasePointId">the primary key of the release point</param>
        /// <param name="session">nhibernate session</param>
        int DeleteReleasePointComments(int releasePointId, ISession session);

        /// <summary>
        /// Deletes all instances of Comment containing the given unit process id.
        /// </summary>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <param name="session">nhibernate session</param>
        int DeleteUnitProcessComments(int unitProcessId, ISession session);

        #endregion
    }
}
