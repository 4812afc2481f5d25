#region Using Directives

using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for EmissionData
    /// </summary>
    public interface IEmissionData : IBaseData
    {
        #region Methods

        /// <summary>
        /// Deletes all instances of Emission containing the given process emission id.
        /// </summary>
        /// <param name="processEmissionId">the primary key of the process emission</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>true if deleted, otherwise false</returns>
        bool DeleteAllByProcessEmission(int processEmissionId, ISession session);

        #endregion
    }
}
