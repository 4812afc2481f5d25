/*
 * Comment model tied to a control device by its numeric id, with no other data added.
 */
using FluentNHibernate.Mapping;
namespace Eltatra.Models
{
    public class AgencyControlDeviceComment : Comment
    {
        private int _controlDeviceId;
        public virtual int ControlDeviceId
        {
            get { return _controlDeviceId; }
            set { _controlDeviceId = value; }
        }
    }
}
