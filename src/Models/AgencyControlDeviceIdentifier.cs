/*
 * Identifier model linked to a control device through a plain integer id only.
 */
namespace Eltatra.Models
{
    public class AgencyControlDeviceIdentifier : Identifier
    {
        private int _controlDeviceId;
        public virtual int ControlDeviceId
        {
            get { return _controlDeviceId; }
            set { _controlDeviceId = value; }
        }
    }
}
