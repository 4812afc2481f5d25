namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of an emission unit (M_EMIS_UNIT_CSTM_FLD_VAL).
    /// </summary>
    public class AgencyEmissionUnitCustomFieldValue : CustomFieldEntityValue
    {
    }
}
