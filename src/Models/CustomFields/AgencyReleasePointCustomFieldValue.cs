namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a release point (M_REL_PT_CSTM_FLD_VAL).
    /// </summary>
    public class AgencyReleasePointCustomFieldValue : CustomFieldEntityValue
    {
    }
}
