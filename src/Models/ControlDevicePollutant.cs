/*
 * Base for a pollutant entry on a control device, linking a lookup item and a device id with an
 * optional efficiency; its validation label names the pollutant by code.
 */
using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    /// <summary>
    /// The ORM Mapping Class for ControlDevicePollutant
    /// </summary>
    public abstract class ControlDevicePollutant : BaseIdentityModel
    {
        /// <summary>
        /// Gets or sets Code of ControlDevicePollutant
        /// </summary>
        public virtual string Code { get; set; }

        public virtual SimpleLookupItem Pollutant { get; set; }

        public virtual int ControlDeviceId { get; set; }

        public virtual decimal? Efficency { get; set; }

        public ControlDevicePollutant()
        {
            // The empty default makes SetContext use the bare parent label until a code is set.
            Code = string.Empty;
        }

        public override void SetContext(string parentContext)
        {
            // A parent of "Unit 1" with code "ABC" gives "Unit 1 Pollutant:ABC"; a null or empty
            // code keeps "Unit 1".
            if (!string.IsNullOrEmpty(Code))
            {
                ValidationContxt = string.Format("{0} Pollutant:{1}", parentContext, Code);
            }
            else
            {
                ValidationContxt = parentContext;
            }
        }
    }
}
