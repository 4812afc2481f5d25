using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Eltatra.Models
{
    /// <summary>
    /// Base class for models that support an int ID property
    /// </summary>
    [Serializable]
    public abstract class BaseIdentityModel : BaseModel, IValidatableObject
    {
        /// <summary>
        /// Id of the entity
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Initializes a new instance of the BaseIdentityModel class.
        /// </summary>
        public BaseIdentityModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BaseIdentityModel class with a particular id
        /// </summary>
        public BaseIdentityModel(int id)
        {
            Id = id;
        }

 
        /// <summary>
        /// Base Validation method that can be used to validate a Model.
        /// </summary>
        public virtual IEnumerable<ValidationResult> Validate(ValidationContext ctx)
        {
            // Returns an empty list, so a model that does not override this adds no errors of its
            // own.
            return new List<ValidationResult>();
        }

        public override void SetContext(string parentContext)
        {
            // Keeps the parent label unchanged and passes it to the base class, so no suffix is
            // added at this level.
            ValidationContxt = parentContext;
            base.SetContext(ValidationContxt);
        } 
    }
}
