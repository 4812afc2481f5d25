/*
 * Emission records for one pollutant within a process emission, holding amounts, units, the
 * emission factor, the calculation method and the control efficiency. Each property is a virtual
 * wrapper over a private field, so subclasses or runtime proxies can override access. SetContext
 * builds a readable validation label from the unit, process and pollutant codes and hands it up
 * the base chain. The agency type is a concrete, empty subclass.
 */
namespace Eltatra.Models
{
    public abstract class Emission : BaseIdentityModel
    {
        /// <summary>
        /// Both the id and the loaded object are kept, and nothing here keeps them consistent, so
        /// setting one leaves the other unchanged.
        /// </summary>
        private int _processEmissionId;
        private ProcessEmission _processEmission;
        private string _pollutantCode;
        private decimal? _totalEmissions;
        private string _uomCode;
        private decimal? _factor;
        private string _comment;
        private string _factorNumeratorUomCode;
        private string _factorDenomenatorUomCode;
        private string _calculationMethodCode;
        /// <summary>
        /// Unlike the other amounts this is not nullable, so an unset efficiency reads as 0 rather
        /// than null.
        /// </summary>
        private decimal _controlEfficiency;
        private decimal? _summerDayEmissions;
        private decimal? _ozoneSeasonEmissions;
        private string _emissionUnitIdentifer;
        private string _unitProcessIdentifier;

        public virtual int ProcessEmissionId
        {
            get { return _processEmissionId; }
            set { _processEmissionId = value; }
        }

        public virtual ProcessEmission ProcessEmission
        {
            get { return _processEmission; }
            set { _processEmission = value; }
        }

        public virtual string PollutantCode
        {
            get { return _pollutantCode; }
            set { _pollutantCode = value; }
        }

        public virtual decimal? TotalEmissions
        {
            get { return _totalEmissions; }
            set { _totalEmissions = value; }
        }

        public virtual string UomCode
        {
            get { return _uomCode; }
            set { _uomCode = value; }
        }
     
        public virtual decimal? Factor
        {
            get { return _factor; }
            set { _factor = value; }
        }

        public virtual string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }
        public virtual string FactorNumeratorUomCode
        {
            get { return _factorNumeratorUomCode; }
            set { _factorNumeratorUomCode = value; }
        }

        public virtual string FactorDenomenatorUomCode
        {
            get { return _factorDenomenatorUomCode; }
            set { _factorDenomenatorUomCode = value; }
        }

        public virtual string CalculationMethodCode
        {
            get { return _calculationMethodCode; }
            set { _calculationMethodCode = value; }
        }

        public virtual decimal ControlEfficiency
        {
            get { return _controlEfficiency; }
            set { _controlEfficiency = value; }
        }

        public virtual decimal? SummerDayEmissions
        {
            get { return _summerDayEmissions; }
            set { _summerDayEmissions = value; }
        }

        public virtual decimal? OzoneSeasonEmissions
        {
            get { return _ozoneSeasonEmissions; }
            set { _ozoneSeasonEmissions = value; }
        }
        public virtual string EmissionUnitIdentifier
        {
            get { return _emissionUnitIdentifer; }
            set { _emissionUnitIdentifer = value; }
        }
        public virtual string UnitProcessIdentifier
        {
            get { return _unitProcessIdentifier; }
            set { _unitProcessIdentifier = value; }
        }

        public Emission()
        {
        }

        public override void SetContext(string parentContext)
        {
            // A blank or null parent falls back to a label built from this record's own
            // identifiers; for unit EU1 and process P2 that gives "~Emission Unit: EU1, Process:
            // P2", and null identifiers format as empty text.
            if (string.IsNullOrWhiteSpace(parentContext))
                parentContext = string.Format("~Emission Unit: {0}, Process: {1}", EmissionUnitIdentifier, UnitProcessIdentifier);
            // Appends the pollutant, so for pollutant CO the example becomes "~Emission Unit: EU1,
            // Process: P2 Pollutant Code: CO".
            ValidationContxt = string.Format("{0} Pollutant Code: {1}",parentContext,PollutantCode);
            // The base class receives the combined label as its parent context, not the parent
            // that was passed in.
            base.SetContext(ValidationContxt);
        }
    }

    public class AgencyEmission : Emission
    {
    }
}
