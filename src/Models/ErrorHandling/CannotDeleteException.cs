using System;

namespace Eltatra.Models.ErrorHandling
{
    /// <summary>
    /// Thrown when a record may not be deleted, e.g. because other records refer to it.
    /// </summary>
    public class CannotDeleteException : Exception
    {
        public CannotDeleteException(string message)
            : base(message)
        {
        }
    }
}
