namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of an emission unit of a facility report (P_EMIS_UNIT_CSTM_FLD_VAL).
    /// </summary>
    public class EmissionUnitCustomFieldValue : CustomFieldEntityValue
    {
    }
}
