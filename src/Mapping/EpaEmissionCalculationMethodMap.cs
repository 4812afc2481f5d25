using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// Maps the emission calculation method code list, keyed by its own code.
    /// </summary>
    public class EpaEmissionCalculationMethodMap : ClassMap<EpaEmissionCalculationMethod>
    {
        public EpaEmissionCalculationMethodMap()
        {
            Table("E_EMIS_CALC_MTHD");
            Id(x => x.Code).Column("E_EMIS_CALC_MTHD_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("EMIS_CALC_MTHD_DESC");
            Component<EpaCode>(x => x.Epa);
        }
    }
}
