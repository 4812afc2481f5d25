namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a unit process of a facility report (P_UNIT_PROC_CSTM_FLD_VAL).
    /// </summary>
    public class UnitProcessCustomFieldValue : CustomFieldEntityValue
    {
    }
}
