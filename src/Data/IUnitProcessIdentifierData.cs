#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for UnitProcessIdentifierData
    /// </summary>
    public interface IUnitProcessIdentifierData : IBaseData
    {
        /// <summary>
        /// Deletes all UnitProcessIdentifier by the given unit process id.
        /// </summary>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllByUnitProcess(int unitProcessId, ISession session);
    }
}
