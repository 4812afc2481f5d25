/*
 * Process emission subtype that adds no members and differs only by its type.
 */
namespace Eltatra.Models
{
    #region Exported Classes

    public class AgencyProcessEmission : ProcessEmission
    {
    }

    #endregion
}
