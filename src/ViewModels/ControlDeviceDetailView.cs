using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Detail editor for a single control device, using the ItemView members.
    /// </summary>
    public class ControlDeviceDetailView : ItemView<ControlDeviceModel>
    {
        /// <summary>
        /// Id of the control device, 0 when there is none.
        /// </summary>
        public int Id { get { return Item == null ? 0 : Item.Id; } }
    }
}
