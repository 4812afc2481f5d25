/*
 * Declares data access for PublicEmissionUnitControlDevice records, adding no members beyond those
 * inherited from BaseData.
 */
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;

namespace Eltatra.Data {
    public class EmissionUnitControlDeviceData : BaseData<PublicEmissionUnitControlDevice> {
    }
}
