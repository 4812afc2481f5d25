using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Script.Serialization;

namespace Eltatra.Models
{
    /// <summary>
    /// Represents one item in a list of (FE, STRU, etc...) identifiers
    /// </summary>
    public class ListItemModel : BaseAuthoredModel
    {
        /// <summary>
        /// Facility fields
        /// </summary>        
        
        [ScriptIgnore]
        public virtual int FacilityId { get; set; }
        
        /// <summary>
        /// ScriptIgnore keeps these members out of JavaScriptSerializer output. Identifier,
        /// Description, the dates, Type and Status are what a client receives.
        /// </summary>
        [ScriptIgnore]
        public virtual FacilityModel Facility { get; set; }

        /// <summary>
        /// type field, has corresponding integer id property in database
        /// </summary>
        
        [ScriptIgnore]
        public virtual string TypeCode { get; set; }
        
        /// <summary>
        /// status field, has corresponding integer id property in database
        /// </summary>
        
        [ScriptIgnore]
        public virtual string StatusCode { get; set; }
        
        public virtual string Identifier { get; set; }
        public virtual string Description { get; set; }

        public virtual int? LastEmissionsYear { get; set; }
        public virtual DateTime? StatusEffectiveDate { get; set; }

        /// <summary>
        /// Type property derives from the Integer field TypeId
        /// </summary>
        public virtual SimpleLookupItem Type { get; set; }

        /// <summary>
        /// Status property derives from the Integer field StatusId
        /// </summary>
        public virtual SimpleLookupItem Status { get; set; }

        public ListItemModel()
        {
            // Type and Status start as empty items rather than null, so their members can be read
            // before a lookup is assigned.
            Type = new SimpleLookupItem();
            Status = new SimpleLookupItem();
        }

        public override void SetContext(string parentContext)
        {
            // Keeps the parent label unchanged and forwards it to the base class without adding a
            // suffix.
            ValidationContxt = parentContext;
            base.SetContext(ValidationContxt);
        }
    }
}
