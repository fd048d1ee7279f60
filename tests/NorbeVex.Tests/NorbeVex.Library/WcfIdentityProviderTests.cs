using NorbeVex.Library;
using Xunit;

namespace NorbeVex.Tests.Library
{
    /// <summary>The privileges of the call context that WcfIdentityProvider checks a request against.</summary>
    public class WcfIdentityProviderTests
    {
        [Fact]
        public void AllPrivilegesHoldOnlyWhenEveryRequestedOneIsHeld()
        {
            var identity = new WcfIdentityProvider { Privileges = new[] { "View_Orders", "VIEW_ORDERS", "Edit_Orders" } };

            Assert.True(identity.HasAllPrivileges(new[] { "view_orders", "Edit_Orders" }));
            Assert.False(identity.HasAllPrivileges(new[] { "View_Orders", "Delete_Orders" }));
        }
    }
}
