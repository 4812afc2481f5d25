/*
 * Checks that RoleUtility joins role descriptions with ", " in list order: FacilityViewer then
 * FacilitySubmitter give "Viewer, Submitter".
 */
using System.Collections.Generic;
using Eltatra.Models;
using Eltatra.Utility;
using Xunit;

namespace Eltatra.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void RolesShowTheirDescriptionsInOrder()
        {
            var roles = new List<AppUserRoleType> { AppUserRoleType.FacilityViewer, AppUserRoleType.FacilitySubmitter };
            Assert.Equal("Viewer, Submitter", RoleUtility<AppUserRoleType>.ToDescriptionString(roles));
        }
    }
}
