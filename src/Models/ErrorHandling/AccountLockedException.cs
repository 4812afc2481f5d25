using System;

namespace Eltatra.Models.ErrorHandling
{
    /// <summary>
    /// Thrown when too many failed attempts have locked the user's account.
    /// </summary>
    public class AccountLockedException : Exception
    {
        public AccountLockedException()
            : base("Your account has been locked. Please contact the agency to unlock it.")
        {
        }
    }
}
