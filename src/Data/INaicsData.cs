#region Using Directives

using System.Collections.Generic;
using NHibernate;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for NaicsData extends generic interface for all subclasses
    /// of FacilityNaicsModel.
    /// </summary>
    public interface INaicsData : IBaseData
    {
        /// <summary>
        /// Gets a list of subclasses of FacilityNaicsModel by the given facility id.
        /// </summary>
        /// <typeparam name="T">any subclasses that extends FacilityNaicsModel</typeparam>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of any subclasses that extends FacilityNaicsModel</returns>
        List<T> GetNaics<T>(int facilityId) where T : FacilityNaicsModel;

        /// <summary>
        /// Gets an instance of subclasses of FacilityNaicsModel containing the given facility id.
        /// </summary>
        /// <typeparam name="T">any subclasses that extends FacilityNaicsModel</typeparam>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>instance of any subclasses that extends FacilityNaicsModel</returns>
        T GetPrimaryNaics<T>(int facilityId) where T : FacilityNaicsModel;

        /// <summary>
        /// Saves or updates an instance of FacilityNaics using an existing nhibernate session,
        /// the given facility id, and code.
        /// </summary>
        /// <param name="session">nhibernate session</param>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="code">a field that can be either policy, report, or permit code for NAICS</param>
        void SaveOrUpdate(ISession session, int facilityId, string code);
    }

    /// <summary>
    /// Data interface for NaicsData<T> extends generic interface for FacilityNaicsModel.
    /// </summary>
    public interface INaicsData<T> : IBaseData<T> where T : FacilityNaicsModel
    {
        /// <summary>
        /// Gets a list of FacilityNaicsModel by the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of FacilityNaicsModel</returns>
        List<T> GetNaics(int facilityId);

        /// <summary>
        /// Gets an instance of NAICS based on the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>instance of FacilityNaicsModel</returns>
        T GetPrimaryNaics(int facilityId);
    }
}
