#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for RegulationProgramData
    /// </summary>
    public interface IRegulationProgramData : IBaseData
    {
        /// <summary>
        /// Deletes all RegulationProgram by the given emission unit id.
        /// </summary>
        /// <param name="emissionUnitId">the primary key of the emission unit</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllByEmissionUnit(int emissionUnitId, ISession session);

        /// <summary>
        /// Deletes all RegulationProgram by the given unit process id.
        /// </summary>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <param name="session">nhibernate session</param>
        bool DeleteAllByUnitProcess(int unitProcessId, ISession session);
    }
}
