namespace Eltatra.Models
{
    /// <summary>
    /// Control device of a facility report; IsAdd marks a device added in the report.
    /// </summary>
    public class PublicControlDevice : ControlDeviceModel
    {
        public virtual bool IsAdd { get; set; }
    }
}
