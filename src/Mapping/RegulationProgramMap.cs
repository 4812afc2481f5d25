/*
 * Maps the program code, agency text, optional start year and sequence number shared by regulation
 * program records. Subclasses add the id, the owner key and the table.
 */
using System;
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class RegulationProgramMap<T> : ClassMap<T> where T : RegulationProgram
    {
        public RegulationProgramMap()
        {
            Map(x => x.ProgramCode).Column("E_REG_PGM_CD");
            Map(x => x.Text).Column("AGN_CD_TXT");
            Map(x => x.Year).Column("START_YEAR").Nullable();
            Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
