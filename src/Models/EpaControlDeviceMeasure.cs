namespace Eltatra.Models
{
    /// <summary>
    /// reference list model
    /// </summary>
	public class EpaControlDeviceMeasure : EpaBaseObject
	{
        /// <summary>
        /// type of single device measure
        /// </summary>
		public virtual string MeasureType { get; set; }
        /// <summary>
        /// map the pollutant/measure to EIS single device measures
        /// </summary>
		public virtual string MapTo { get; set; }
	}
}
