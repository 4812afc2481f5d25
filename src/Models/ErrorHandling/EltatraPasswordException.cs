using System;

namespace Eltatra.Models.ErrorHandling
{
    /// <summary>
    /// Thrown when a new password equals one the user had before.
    /// </summary>
    public class EltatraPasswordException : Exception
    {
        public EltatraPasswordException()
            : base("The new password must differ from the passwords used before.")
        {
        }
    }
}
