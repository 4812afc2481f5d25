#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for EmissionUnitIdentifierData
    /// </summary>
    public interface IEmissionUnitIdentifierData : IBaseData
    {
        /// <summary>
        /// Deletes all EmissionUnitIdentifier by the given emission unit id.
        /// </summary>
        /// <param name="emissionUnitId">the primary key of the emission unit</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted; otherwise false</returns>
        bool DeleteAllByEmissionUnit(int emissionUnitId, ISession session);
    }
}
