using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// User editor: the user, with the main role and the sub roles chosen for it.
    /// </summary>
    public class ManageUserView : BaseViewModel
    {
        public UserModel User { get; set; }

        public List<AppUserRoleType> MainRoles { get; set; }

        public List<AppUserRoleType> SubRoles { get; set; }
    }
}
