namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a reporting period of a facility report (P_RPT_PRD_CSTM_FLD_VAL).
    /// </summary>
    public class ProcessEmissionCustomFieldValue : CustomFieldEntityValue
    {
    }
}
