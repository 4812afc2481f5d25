/*
 * Declares a contact method entry with its kind, value, owning user id and index, plus SetContext,
 * which receives a parent context string.
 */
namespace Eltatra.Models
{
    /// <summary>
    /// Interface for contact models.
    /// </summary>
    public interface IContactModel
    {
        // Properties

        int Index
        {
            get; set;
        }

        ContactMethodType Type
        {
            get; set;
        }

        int UserId
        {
            get; set;
        }

        string Value
        {
            get; set;
        }

        // Methods

        void SetContext(string parentContext);
    }
}
