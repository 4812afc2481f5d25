/*
 * Builds the custom field views for one entity and report year by pairing each field definition of
 * the entity type with that entity's stored value.
 */
using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.ViewModels;
using Spring.Data.Common;

namespace Eltatra.Service
{
    public class CustomFieldService : BaseService
    {
        public override void Init()
        {
            base.Init();
        }

        public List<CustomFieldView> GetCustomFields<T>(int id, int reportYear, CustomFieldEntityType entityType) 
            where T : CustomFieldEntityValue
        {
            var customfields = new List<CustomFieldView>();

            foreach (var f in CustomFieldData.Get(entityType))
            {
                var view = new CustomFieldView(f);
                view.Value = CustomFieldValueData.Get<T>(id, view.Field.Id);
                
                // A field is kept when its last reporting year is 0, or is not earlier than
                // reportYear, or when it already holds a value. Missing values are then replaced
                // by an empty entity value, so every returned view has a non-null Value.
                if (f.LastReportingYear == 0 || f.LastReportingYear >= reportYear || !view.ValueIsNullOrEmpty)
                {
                    if (view.Value == null)
                    view.Value = new CustomFieldEntityValue();

                    customfields.Add(view);
                }
            }

            return customfields;
        }        
    }
}
