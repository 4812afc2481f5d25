namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of alternate name types
    /// </summary>
    public enum AlternateNameType
    {
        /// <summary>
        /// Values may be stored, so don't renumber them.
        /// </summary>
        Primary = 0,
        /// <summary>
        /// Legal name of the facility.
        /// </summary>
        Legal = 1,
        /// <summary>
        /// Former name, kept for history.
        /// </summary>
        Historical = 2,
        /// <summary>
        /// Name used locally.
        /// </summary>
        Local = 3
    }
}
