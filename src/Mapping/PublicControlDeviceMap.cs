/*
 * Adds the P_CTRL_DEVC table and the IS_ADD_IND flag to the mappings inherited from the generic
 * control device map.
 */
namespace Eltatra.Mapping
{
    using Eltatra.Models;

    public class PublicControlDeviceMap : ControlDeviceMap<PublicControlDevice>
    {
        public PublicControlDeviceMap()
        {
            Table("P_CTRL_DEVC");
            Map(x => x.IsAdd).Column("IS_ADD_IND");
        }
    }
}
