namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a control device (M_CTRL_DEVC_CSTM_FLD_VAL).
    /// </summary>
    public class AgencyControlDeviceCustomFieldValue : CustomFieldEntityValue
    {
    }
}
