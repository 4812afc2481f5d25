/*
 * An empty data class that derives from BaseData.
 */
using Eltatra.Models;
using NHibernate;
using NHibernate.Linq;
using Spring.Data.Core;

namespace Eltatra.Data
{
	public class RegulationProgramData : BaseData
	{
	}
}
