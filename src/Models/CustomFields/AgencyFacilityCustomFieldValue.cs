namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a facility (M_FAC_CSTM_FLD_VAL).
    /// </summary>
    public class AgencyFacilityCustomFieldValue : CustomFieldEntityValue
    {
    }
}
