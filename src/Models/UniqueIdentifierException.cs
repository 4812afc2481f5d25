using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Thrown when an identifier is already used by another record of the facility.
    /// </summary>
    public class UniqueIdentifierException : Exception
    {
        public UniqueIdentifierException(string message)
            : base(message)
        {
        }
    }
}
