using Eltatra.Models;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Extensions;
using Spring.Data.Core;
using EIS.Helpers;

namespace Eltatra.Data
{
	/// <summary>
	/// Inherits everything from BaseData and adds no members.
	/// </summary>
	public class RegulationProgramData : BaseData
	{
	}
}
