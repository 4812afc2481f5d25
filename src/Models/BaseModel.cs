/*
 * Base for serializable models: ToString lists public property values through reflection, and each
 * model holds a validation context string used by the validation framework.
 */
using System;
using System.Web.Script.Serialization;
using Eltatra.Utility;
using Eltatra.Validation.Spring;

namespace Eltatra.Models
{
    [Serializable]
    public abstract class BaseModel : IValidationContextProvider
    {
        private string sw;
        public override string ToString()
        {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }

        /// <summary>
        /// ScriptIgnore keeps the context out of JavaScriptSerializer output.
        /// </summary>
        [ScriptIgnore]
        public virtual string ValidationContxt
        {
            get
            {
                return sw;
            }
            set
            {
                sw = value;
            }
        }

        /// <summary>
        /// The parent's context string is stored unchanged, with nothing appended.
        /// </summary>
        public virtual void SetContext(string parentContext)
        {
            ValidationContxt = parentContext;
        }
    }
}
