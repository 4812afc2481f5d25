using System.Collections.Generic;
using Eltatra.Models;
using Eltatra.Validation.Spring;
using Eltatra.Utility;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Base ViewModel class. Provides support for dynamically generated forms,
    /// listing of page field labels to be displayed on the view,
    /// total count of the number of records returned from a query, and general debugging
    /// using reflection.
    /// </summary>
    public abstract class BaseViewModel : IValidationContextProvider
    {
        /// <summary>
        /// Collection of page fields that contains the text to be displayed on a view.
        /// </summary>
        private Dictionary<string, PageFieldModel> fields;
        /// <summary>
        /// Keyed by page field name; a view reading a missing key throws KeyNotFoundException.
        /// </summary>
        public virtual Dictionary<string, PageFieldModel> Fields { get { return fields; } set { fields = value; } } 


        /// <summary>
        /// ToString pretty prints all public properties of this view model using reflection.
        /// </summary>
        /// <returns>String representation of this view model.</returns>
        public override string ToString()
        {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }



        /// <summary>
        /// holds the number of records returned to this instance.
        /// </summary>
        private int numberOfRecords;

        /// <summary>
        /// Gets or sets number of records returned to this instance.
        /// </summary>
        public int NumberOfRecords
        {
            get { return numberOfRecords; }
            set { numberOfRecords = value; }
        }

        
        
        /// <summary>
        /// holds the context of this instance for validation path formatting purposes.
        /// </summary>
        string validationContxt;

        /// <summary>
        /// Path to use for validation. Also used for form bind state. In case you think you need independent
        /// validation and binding paths for validation. Client side validation supports.
        /// </summary>
        public virtual string ValidationContxt
        {
            get { return validationContxt; }
            set { validationContxt = value; }
        }
        
        
        
        /// <summary>
        /// Sets context of this instance for validation path formatting purposes.
        /// </summary>
        /// <param name="parentContext">Context of parent for formatting this instance validation path.</param>
        public virtual void SetContext(string parentContext)
        {
            this.ValidationContxt = parentContext;
        }
    }
}
