using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// The signed-in user as kept in the session, with the facility chosen last.
    /// </summary>
    public class UserView : BaseViewModel
    {
        public UserModel User { get; set; }

        public SelectedFacilityView SelectedFacility { get; set; }
    }
}
