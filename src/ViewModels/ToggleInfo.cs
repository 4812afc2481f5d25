/*
 * Supports stepping to the previous or next record on a detail page. The constructor finds the
 * current record's position by its id. NextId and PreviousId read the ids of the neighbouring
 * records. The URL methods build a relative link from the neighbour id, the inherited report and
 * facility ids, the target index and that record's extra query parameters. Callers shift the
 * position with UpdateToggleInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// One navigable entry: its id and any extra query parameters that should travel with a link to
    /// it.
    /// </summary>
    public class ToggleRecord
    {
        public int RecordId { get; set; }
        public Dictionary<string, string> UrlParams { get; set; }
    }

    public class ToggleInfo : ItemViewBase
    {
        /// <summary>
        /// Last filter value set by user
        /// </summary>
        public string LastFilteredValue { get; set; }

        public int[] FilteredIds { get; set; }
        public List<ToggleRecord> Records { get; set; }
        /// <summary>
        /// Example: with three filtered ids and CurrentIndex 1, the condition 1 &lt; 2 holds and
        /// the result is Records[2].RecordId.
        /// </summary>
        public int NextId
        {
            get
            {
                return CurrentIndex < FilteredIds.Count() - 1 ? Records[CurrentIndex + 1].RecordId : Records.Count - 1;
            }
        }

        /// <summary>
        /// Example: with CurrentIndex 2, the result is Records[1].RecordId.
        /// </summary>
        public int PreviousId
        {
            get
            {
                return CurrentIndex - 1 >= 0 ? Records[CurrentIndex - 1].RecordId : CurrentIndex;
            }
        }
        public int CurrentId { get; set; }
        public int CurrentIndex { get; set; }

        /// <summary>
        /// Throws when the current id was not found, because CurrentIndex is then -1.
        /// </summary>
        public ToggleRecord CurrentRecord
        {
            get
            {
                return Records[CurrentIndex];
            }
        }
       
        /// <summary>
        /// Example: with three records, index 1 gives true and index 2 gives false.
        /// </summary>
        public bool ShowNextButton()
        {
            return CurrentIndex < Records.Count() - 1;
        }
        public bool ShowPrevButton()
        {
            return CurrentIndex > 0;
        }

        public ToggleInfo(int currentId, int[] filteredIds,string lastFilterValue, List<ToggleRecord> records)
        {
            CurrentId = currentId;
            FilteredIds = filteredIds;
            LastFilteredValue = lastFilterValue;
            Records = records;
            // FindIndex returns -1 when no record has the given id. CurrentRecord relies on a
            // match.
            CurrentIndex = Records.FindIndex(r => r.RecordId == currentId);
        }

        /// <summary>
        /// The index is not range-checked. The caller keeps it within Records.
        /// </summary>
        public void UpdateToggleInfo(int newCurrentIndex)
        {
                CurrentIndex = newCurrentIndex;
        }

        #region Url Management

        /// <summary>
        /// Example: PreviousId 42, ReportId 7, FacilityId 3 and CurrentIndex 2 give
        /// "42?reportId=7&amp;facilityId=3&amp;toggleIndex=1", followed by record 1's extra
        /// parameters.
        /// </summary>
        public string GetPreviousUrl()
        {
            return string.Format("{0}?reportId={1}&facilityId={2}&toggleIndex={3}{4}",
                PreviousId.ToString(), ReportId, FacilityId, CurrentIndex - 1, AddAditionalParams(CurrentIndex - 1));
            
        }

        public string GetNextUrl()
        {
            return string.Format("{0}?reportId={1}&facilityId={2}&toggleIndex={3}{4}", NextId.ToString(),
                ReportId, FacilityId, CurrentIndex + 1, AddAditionalParams(CurrentIndex + 1));
            
        }


        /// <summary>
        /// An out-of-range index or a null parameter dictionary yields an empty string. Otherwise
        /// each pair is appended as "&amp;key=value" in the dictionary's enumeration order.
        /// </summary>
        private string AddAditionalParams(int recordIndex)
        {
            StringBuilder sb = new StringBuilder();
            if (recordIndex >= 0 && recordIndex < Records.Count && Records[recordIndex].UrlParams != null)
            {
                foreach (string key in Records[recordIndex].UrlParams.Keys)
                {
                    sb.AppendFormat("&{0}={1}", key, Records[recordIndex].UrlParams[key].ToString());
                }
            }
            return sb.ToString();   
        }

        #endregion
    }
}
