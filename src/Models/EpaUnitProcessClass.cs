/*
 * Source classification code list row keyed by the inherited Code; adds category and selector
 * fields, four SCC level texts, a MapTo code and two dates.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Source classification codes (SCC); Description holds the short name.
    /// </summary>
    public class EpaUnitProcessClass : EpaBaseObject
    {
        public virtual string DataCategory { get; set; }
        public virtual string OptGroup { get; set; }
        public virtual string OptSet { get; set; }
        public virtual string EiSelector { get; set; }
        public virtual string SccLevel1 { get; set; }
        public virtual string SccLevel2 { get; set; }
        public virtual string SccLevel3 { get; set; }
        public virtual string SccLevel4 { get; set; }
        public virtual string MapTo { get; set; }
        /// <summary>
        /// Both dates are nullable; a row may lack either.
        /// </summary>
        public virtual DateTime? CreatedDate { get; set; }
        public virtual DateTime? RevisedDate { get; set; }
    }
}
