namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Custom field value of a control device of a facility report (P_CTRL_DEVC_CSTM_FLD_VAL).
    /// </summary>
    public class ControlDeviceCustomFieldValue : CustomFieldEntityValue
    {
    }
}
