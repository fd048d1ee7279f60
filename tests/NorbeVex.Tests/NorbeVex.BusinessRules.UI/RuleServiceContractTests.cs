/*
 * The tests check that the designer's service-reference types and the rules core types share one
 * data contract. An object is written with DataContractSerializer as one type and read back as the
 * other, as happens across the service boundary.
 */
using System.IO;
using System.Runtime.Serialization;
using Xunit;
using Proxy = NorbeVex.BusinessRules.UI.RuleServiceReference;

namespace NorbeVex.Tests.BusinessRulesUI
{
    /// <summary>
    /// What the designer's rule service client sends arrives as the rules service's own types
    /// (031's contract takes NorbeVex.Rules.Core's contexts), serialized as WCF does.
    /// </summary>
    public class RuleServiceContractTests
    {
        /// <summary>
        /// The method writes the object with its runtime type and reads the same stream back as T.
        /// The read fails unless the root names and namespaces of the two contracts match.
        /// </summary>
        private static T Received<T>(object sent)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(sent.GetType()).WriteObject(stream, sent);
                // The stream is rewound because WriteObject leaves it positioned at its end.
                stream.Position = 0;
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        [Fact]
        public void VariablesRequestReachesTheServiceAsItsScreenContext()
        {
            var sent = new Proxy.ScreenContext
            {
                IsAddMode = true,
                ScreenName = "Discounts",
                ScreenType = Proxy.ScreenType.DecisionTable,
                RuleContext = new Proxy.RuleContext { TenantId = "T1", RulesetCode = "Discounts" }
            };

            var received = Received<NorbeVex.Rules.Core.ScreenContext>(sent);

            Assert.True(received.IsAddMode);
            // The enum check shows that the proxy's ScreenType member names map onto the core
            // enum.
            Assert.Equal(NorbeVex.Rules.Core.ScreenType.DecisionTable, received.ScreenType);
            Assert.Equal("T1", received.RuleContext.TenantId);
            Assert.Equal("Discounts", received.RuleContext.RulesetCode);
        }
    }
}
