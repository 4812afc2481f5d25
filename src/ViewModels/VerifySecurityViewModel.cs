namespace Eltatra.ViewModels
{
    /// <summary>
    /// A challenge question put to a user, and the answer posted back.
    /// </summary>
    public class VerifySecurityViewModel : BaseViewModel
    {
        public int UserId { get; set; }

        public string Question { get; set; }

        public string Answer { get; set; }
    }
}
