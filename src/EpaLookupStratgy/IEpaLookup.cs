namespace Eltatra.EpaLookupStratgy
{
    /// <summary>
    /// Interface defining methods for concrete implementation
    /// </summary>
    public interface IEpaLookup
    {
        /// <summary>
        /// Fills the lookup list; call it before reading any lookup data.
        /// </summary>
        void LoadList();
    }
}
