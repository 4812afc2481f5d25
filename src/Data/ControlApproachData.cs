/*
 * Adds no members; all ControlApproach data access comes from BaseData<ControlApproach>.
 */
using Eltatra.Models;

namespace Eltatra.Data
{
    public class ControlApproachData : BaseData<ControlApproach>, IControlApproachData
    {
    }
}
