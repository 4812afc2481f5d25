namespace Eltatra.Models
{
    /// <summary>
    /// Interface for identifiable entity models.
    /// </summary>
    public interface IIdentifiable
    {
        #region Properties

        /// <summary>
        /// Primary key identifier
        /// </summary>
        int Id
        {
            // Database key; 0 usually means not yet saved.
            get; set;
        }

        /// <summary>
        /// Unique business key identifier
        /// </summary>
        string Identifier
        {
            // Business key that IsIdentifierUnique checks; separate from Id.
            get; set;
        }

        #endregion
    }
}
