namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a unit process (M_UNIT_PROC_CSTM_FLD_VAL).
    /// </summary>
    public class AgencyUnitProcessCustomFieldValue : CustomFieldEntityValue
    {
    }
}
