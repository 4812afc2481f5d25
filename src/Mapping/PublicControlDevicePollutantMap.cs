/*
 * Binds the generic control device pollutant mapping to P_CTRL_DEVC_POLLUTANT. It supplies the key
 * column and the CTRL_DEVC_ID link to the owning device.
 */
namespace Eltatra.Mapping
{
	using Eltatra.Models;

	// ReSharper disable once InconsistentNaming
	public class PublicControlDevicePollutantMap : ControlDevicePollutantMap<PublicControlDevicePollutant>
	{
		public PublicControlDevicePollutantMap()
		{
			Table("P_CTRL_DEVC_POLLUTANT");

			Id(x => x.Id).Column("CTRL_DEVC_POLLUTANT_ID");
			Map(x => x.ControlDeviceId).Column("CTRL_DEVC_ID");
		}
	}
}
