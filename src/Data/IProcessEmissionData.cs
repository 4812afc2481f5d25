#region Using Directives

using System.Collections.Generic;
using Eltatra.ViewModels;
using Eltatra.Models;
using NHibernate;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface fir ProcessEmissionData
    /// </summary>
    public interface IProcessEmissionData : IBaseData
    {
        #region Methods

        /// <summary>
        /// Gets an instance of ProcessEmission containing the given report and unit process ids.
        /// </summary>
        /// <param name="reportId">the primary key of the report</param>
        /// <param name="unitProcessId">the primary key of the unit process</param>
        /// <returns>instance of ProcessEmission</returns>
        ProcessEmission GetProcessEmission(int reportId, int unitProcessId);

        /// <summary>
        /// Gets a list of ProcessEmission by the given report id.
        /// </summary>
        /// <param name="reportId">the primary key of the report</param>
        /// <returns>list of ProcessEmission</returns>
        List<ProcessEmission> GetProcessEmissions(int reportId);

        /// <summary>
        /// Returns process emissions under every unit process of the given emission unit.
        /// </summary>
        List<ProcessEmission> GetProcessEmissionsByEmissionUnit(int emissionUnitId);

        /// <summary>
        /// Gets a list of process emissions by the given control device id.
        /// </summary>
        /// <param name="controlDeviceId">control device id</param>
        /// <returns>list of process emissions</returns>
        List<ProcessEmission> GetProcessEmissionsByControlDevice(int controlDeviceId);

        /// <summary>
        /// Calculates emissions based on the given ViewModels.EmissionCalculation and calculates
        /// the emission values for the view model.
        /// </summary>
        /// <param name="reportYear">report year</param>
        /// <param name="emission">an instance of EmissionCalculation</param>
        /// <returns>updated EmissionCalculation instance</returns>
        EmissionCalculation CalculateEmissions(int reportYear, EmissionCalculation emission);

        /// <summary>
        /// Calculates emissions based on the given ViewModels.EmissionCalculation and calculates
        /// the emission values for the view model using an existing nhibernate session.
        /// </summary>
        /// <param name="reportYear">report year</param>
        /// <param name="emission">an instance of EmissionCalculation</param>
        /// <param name="session">nhibernate session</param>
        /// <returns>updated EmissionCalculation instance</returns>
        EmissionCalculation CalculateEmissions(int reportYear, EmissionCalculation emission, ISession session);

        /// <summary>
        /// Calculates the control efficienty percent value based on the given report year,
        /// unit process id, and pollutant code.
        /// </summary>
        /// <param name="reportYear">report year</param>
        /// <param name="unitProcessId">unit process id</param>
        /// <param name="pollutantCode">pollutant code</param>
        /// <returns>decimal value</returns>
        decimal CalculateControlEfficiency(int reportYear, int unitProcessId,
            string pollutantCode);

        /// <summary>
        /// Gets a list of emission factors strings by the given emission factor,
        /// calculation method, and scc codes.
        /// </summary>
        /// <param name="pollutantCode">emission factor code</param>
        /// <param name="calculationMethodCode">calculation method code</param>
        /// <param name="sccCode">scc code</param>
        /// <param name="emissionFactorUomCode">emission factor unit of measure code</param>
        /// <returns>list of emission factor strings</returns>
        List<string> GetEmissionFactors(string pollutantCode, string calculationMethodCode,
            string sccCode, string emissionFactorUomCode);

        #endregion
    }
}
