/*
 * Gives repudiation request models the shared BaseData persistence with no added queries.
 */
using Eltatra.Models;

namespace Eltatra.Data
{
    public class RepudiateRequestData : BaseData<RepudiateRequestModel>
    {
    }
}
