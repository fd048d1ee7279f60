/*
 * Checks Helpers.ValidateUrl on relative URIs: a controller page path is accepted, while a
 * stylesheet, a script bundle, an API route and the federated sign-in result path are all
 * rejected.
 */
using System;
using NorbeVex.Owin.Core.Analytics.Middlewares;
using Xunit;

namespace NorbeVex.Tests.OwinCoreAnalytics
{
    public class AnalyticsMiddlewareTests
    {
        [Fact]
        public void OnlyPageRequestsAreRecorded()
        {
            Assert.True(Helpers.ValidateUrl(new Uri("/Tenant/Index", UriKind.Relative)));
            Assert.False(Helpers.ValidateUrl(new Uri("/Content/site.css", UriKind.Relative)));
            Assert.False(Helpers.ValidateUrl(new Uri("/bundles/jquery", UriKind.Relative)));
            Assert.False(Helpers.ValidateUrl(new Uri("/api/tenants", UriKind.Relative)));
            Assert.False(Helpers.ValidateUrl(new Uri("/Account/FederatedResult", UriKind.Relative)));
        }
    }
}
