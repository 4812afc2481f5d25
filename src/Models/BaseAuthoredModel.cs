using System;
using System.Web.Script.Serialization;
namespace Eltatra.Models
{
    /// <summary>
    /// Base class for models that are authored - when and by whom they were last updated
    /// </summary>
    [Serializable]
    public abstract class BaseAuthoredModel : BaseIdentityModel
    {
        /// <summary>
        /// Nullable, so a record that was never updated has no timestamp.
        /// </summary>
        private DateTime? _lastUpdated;
        private UserModel _lastUpdatedBy;

        /// <summary>
        /// ScriptIgnore keeps the audit fields out of JavaScriptSerializer output, including the
        /// full UserModel graph.
        /// </summary>
        [ScriptIgnore]
        public virtual DateTime? LastUpdated
        {
            get { return _lastUpdated; }
            set { _lastUpdated = value; }
        }

        [ScriptIgnore]
        public virtual UserModel LastUpdatedBy
        {
            get { return _lastUpdatedBy; }
            set { _lastUpdatedBy = value; }
        }
    }

}
