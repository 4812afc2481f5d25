/*
 * Declares an exporter that takes a reporting year, an entity, page fields, field-to-property
 * mappings and custom fields per entity. GenerateReport builds the output, which is then read back
 * as file name, content type and bytes.
 */
#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;
using Eltatra.ViewModels;

#endregion

namespace Eltatra.Export
{
    /// <summary>
    /// IExport
    /// </summary>
    public interface IExport
    {
        #region Properties

        /// <summary>
        /// This is write-only, so callers set the year but cannot read it back through this
        /// interface.
        /// </summary>
        int ReportingYear {
            set;
        }

        string FileName
        {
            get;
        }

        object Entity
        {
            get; set;
        }

        byte[] Content
        {
            get;
        }

        Dictionary<string, PageFieldModel> Fields
        {
            get; set;
        }

        Dictionary<string, FieldPropertyMapping> FieldPropertyMapping
        {
            get;
            set;
        }

        Dictionary<int, List<CustomFieldView>> EntityCustomFields
        {
            get;
            set;
        }

        string ContentType
        {
            get;
        }

        #endregion

        #region Methods

        void GenerateReport();

        #endregion
    }
}
