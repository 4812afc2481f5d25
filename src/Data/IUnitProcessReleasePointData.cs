#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;
using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for UnitProcessReleasePointData
    /// </summary>
    public interface IUnitProcessReleasePointData : IBaseData
    {
        /// <summary>
        /// Deletes an instance of UnitProcessReleasePoint by the given unit process id.
        /// </summary>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllAgencyByUnitProcess(int unitProcessId, ISession session);

        /// <summary>
        /// Deletes an instance of UnitProcessReleasePoint by the given unit process id
        /// where the release point report is equal to the unit process report.
        /// </summary>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllByUnitProcess(int unitProcessId, ISession session);

        /// <summary>
        /// Gets a list of unit process release point subclasses by the given release point id.
        /// </summary>
        /// <typeparam name="T">a type that extends UnitProcessReleasePoint</typeparam>
        /// <param name="releasePointId">release point id</param>
        /// <returns>list of unit process release point subclass instances</returns>
        List<T> GetUnitProcessesByReleasePoint<T>(int releasePointId)
            where T : UnitProcessReleasePoint;

        /// <summary>
        /// Gets an instance of a subclass of UnitProcessReleasePoint by the given unit process id.
        /// </summary>
        /// <typeparam name="T">a type that extends UnitProcessReleasePoint</typeparam>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <returns>a UnitProcessReleasePoint subclass instance</returns>
        T GetUnitProcessReleasePoint<T>(int unitProcessId)
            where T : UnitProcessReleasePoint;

        /// <summary>
        /// Gets a list of subclasses of UnitProcessReleasePoint by the given unit process id.
        /// </summary>
        /// <typeparam name="T">a type that extends UnitProcessReleasePoint</typeparam>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <returns>list of UnitProcessReleasePoint subclasses</returns>
        List<T> GetUnitProcessReleasePoints<T>(int unitProcessId)
            where T : UnitProcessReleasePoint;
    }
}
