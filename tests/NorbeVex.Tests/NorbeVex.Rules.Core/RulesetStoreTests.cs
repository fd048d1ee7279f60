/*
 * Stores, updates, reads and deletes rule sets through the IRulesetDAL that
 * DALImplementationFactory resolves, against the database named by SqlServerStandIn's connection
 * string. Each test builds its code and tenant from new GUIDs, so rows from other runs or tests
 * never match its lookups. NewRuleset builds a set holding one ConditionActionRule with a single
 * condition.
 */
using System;
using NorbeVex.Rules.Core;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.RulesCore
{
    /// <summary>
    /// Rule sets kept by the rules DAL that the DAL factory gives (the SqlDAL unless configuration
    /// names another), by type and tenant, on the SQL Server stand-in.
    /// </summary>
    public class RulesetStoreTests
    {
        public RulesetStoreTests()
        {
            // Runs before every test, so a missing connection string fails each test here rather
            // than deep inside the DAL.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
        }

        private static Ruleset NewRuleset(string code, string tenantId, string condition)
        {
            var ruleset = new Ruleset();
            ruleset.Identifier.Code = code;
            ruleset.Identifier.TenantId = tenantId;
            var rule = new ConditionActionRule();
            rule.Conditions.Add(new GenericCondition(condition));
            ruleset.Add(rule);
            return ruleset;
        }

        [Fact]
        public void RulesetIsStoredUpdatedAndReadBackForItsTenant()
        {
            string code = "Discounts" + Guid.NewGuid().ToString("N");
            string tenant = Guid.NewGuid().ToString();
            var dal = DALImplementationFactory.Resolve<IRulesetDAL>();
            var ruleset = NewRuleset(code, tenant, "(Age >= 18)");

            // CreateRuleset gives the set the DBId compared below. The second condition is added
            // in memory, so reading back two conditions shows that UpdateRuleset saved it.
            dal.CreateRuleset(ruleset, "tester");
            ((ConditionActionRule)ruleset[0]).Conditions.Add(new GenericCondition("(Age < 65)"));
            dal.UpdateRuleset(ruleset, "tester");
            // The lookup passes only the code in the identifier and the tenant separately. The
            // same code under a new tenant id returns null, so rule sets are kept per tenant.
            var read = dal.GetRuleset(new RulesetIdentifier { Code = code }, tenant);

            Assert.Equal(ruleset.Identifier.DBId, read.Identifier.DBId);
            Assert.Equal(2, ((ConditionActionRule)read[0]).Conditions.Count);
            Assert.Null(dal.GetRuleset(new RulesetIdentifier { Code = code }, Guid.NewGuid().ToString()));
            Assert.Contains(dal.GetRulesets(tenant), r => r.Identifier.DBId == ruleset.Identifier.DBId);
        }

        [Fact]
        public void DeletedRulesetIsGone()
        {
            string code = "Fees" + Guid.NewGuid().ToString("N");
            string tenant = Guid.NewGuid().ToString();
            var dal = DALImplementationFactory.Resolve<IRulesetDAL>();
            // A null user name is accepted by CreateRuleset.
            dal.CreateRuleset(NewRuleset(code, tenant, "(Amount > 0)"), null);

            // Deletion identifies the set by code and tenant together.
            dal.DeleteRuleset(new RulesetIdentifier { Code = code, TenantId = tenant });

            Assert.Null(dal.GetRuleset(new RulesetIdentifier { Code = code }, tenant));
        }
    }
}
