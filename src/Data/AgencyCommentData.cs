using System.Data.Common;
using NHibernate;
using Spring.Data.Common;
using Spring.Data.Generic;
using Eltatra.Models;
using Eltatra.Models.Report;
using System.Linq.Expressions;
using Eltatra.Utility;

namespace Eltatra.Data
{
    /// <summary>
    /// Removes comment rows with direct SQL, one statement per owner, without loading each entity.
    /// The caller supplies the session and any transaction.
    /// </summary>
    public class AgencyCommentData : BaseData, ICommentData
    {
        #region Methods

        /// <summary>
        /// Deletes all the comments of a particular release point.
        /// </summary>
        /// <param name="releasePointId">Release Point Id</param>
        /// <returns>Count of Release Point comments deleted</returns>
        public int DeleteReleasePointComments(int releasePointId, ISession session)
        {
            // The id is bound as a named parameter rather than placed in the SQL text. Returns the
            // number of rows deleted, or 0 when the release point has no comments.
            return session.CreateSQLQuery("DELETE FROM M_REL_PT_CMNT WHERE REL_PT_ID=:releasePointId")
                                .SetInt32("releasePointId", releasePointId)
                                .ExecuteUpdate();
        }

        /// <summary>
        /// Deletes all the comments of a particular unit process.
        /// </summary>
        /// <param name="unitProcessId">Unit Process Id</param>
        /// <returns>Count of Unit Process comments deleted</returns>
        public int DeleteUnitProcessComments(int unitProcessId, ISession session)
        {
            // Same rule as for release points: a bound parameter, with the deleted row count
            // returned (0 when none exist).
            return session.CreateSQLQuery("DELETE FROM M_UNIT_PROC_CMNT WHERE UNIT_PROC_ID=:unitProcessId")
                                .SetInt32("unitProcessId", unitProcessId)
                                .ExecuteUpdate();
        }
        #endregion Methods
    }
}
