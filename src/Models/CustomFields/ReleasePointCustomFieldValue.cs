namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a release point of a facility report (P_REL_PT_CSTM_FLD_VAL).
    /// </summary>
    public class ReleasePointCustomFieldValue : CustomFieldEntityValue
    {
    }
}
