namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of emission unit type codes
    /// </summary>
    public enum EmissionUnitCode
    {
        /// <summary>
        /// Operations/Manufacturing Unit
        /// </summary>
        OP,
        /// <summary>
        /// Transient Material Storage and Transfer
        /// </summary>
        TS,
        /// <summary>
        /// Production/Processing Unit
        /// </summary>
        PS 
    }
}
