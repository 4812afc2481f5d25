namespace Eltatra.Models
{
    /// <summary>
    /// Release point of a facility report; IsAdd marks a point added in the report.
    /// </summary>
    public class PublicReleasePoint : ReleasePoint
    {
        public virtual bool IsAdd { get; set; }
    }
}
