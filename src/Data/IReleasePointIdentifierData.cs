#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for ReleasePointIdentifierData
    /// </summary>
    public interface IReleasePointIdentifierData : IBaseData
    {
        /// <summary>
        /// Deletes all ReleasePointIdentifier by the given release point id.
        /// </summary>
        /// <param name="releasePointId">the primary key of the release point</param>
        /// <param name="session">nhibernate session</param>
        void DeleteAllByReleasePoint(int releasePointId, ISession session);
    }
}
