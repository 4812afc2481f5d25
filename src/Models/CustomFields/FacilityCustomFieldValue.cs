namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a facility of a facility report (P_FAC_CSTM_FLD_VAL).
    /// </summary>
    public class FacilityCustomFieldValue : CustomFieldEntityValue
    {
    }
}
