/*
 * Tests the text that the DAL's query classes build for a tenant. QueryParser rewrites whole
 * insert, select, update and delete texts. InsertQuery, UpdateQuery and DeleteQuery add the tenant
 * column or clause in ToString. FetchQuery joins data scopes, a tenant scope and the caller's
 * filter into one select. The expected strings fix exact spacing and case, so a change in
 * whitespace handling breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorbeVex.DAL;
using NorbeVex.Model.AccessControlManagement;
using Xunit;

namespace NorbeVex.Tests.DAL
{
    /// <summary>The tenant context that QueryParser writes into insert and select texts.</summary>
    public class QueryParserTests
    {
        [Fact]
        public void InsertGetsTheTenantColumnAndParameterAndKeepsItsText()
        {
            // The spaces before the column and value lists are dropped, ",TenantId" closes the
            // column list and " ,@tenantId" closes the values list. The literal 'Sales (EMEA)
            // lead' keeps its parentheses, so a parenthesis inside quotes does not end a list.
            Assert.Equal("insert into Role(Role_Id,Role_Name ,TenantId)values(@id,'Sales (EMEA) lead' ,@tenantId)",
                QueryParser.InsertQueryWithTenantContext("insert into Role (Role_Id,Role_Name) values (@id,'Sales (EMEA) lead')"));
        }

        [Fact]
        public void InsertWithOutputGetsTheTenantColumnBeforeOutput()
        {
            // With an output clause the tenant column still goes at the end of the column list,
            // ahead of output, and @tenantId still goes at the end of the values.
            Assert.Equal("insert into Role(Role_Name ,TenantId)output inserted.Role_Id values(@name ,@tenantId)",
                QueryParser.InsertQueryWithTenantContext("insert into Role (Role_Name) output inserted.Role_Id values (@name)"));
        }

        [Fact]
        public void InsertWithoutAColumnListGetsTheTenantParameter()
        {
            // Without a column list only the parameter is added, as the last value.
            Assert.Equal("insert into Role values(@id,@name ,@tenantId)",
                QueryParser.InsertQueryWithTenantContext("insert into Role values (@id,@name)"));
        }

        [Fact]
        public void InsertWithoutValuesIsRefused()
        {
            // An insert fed by a select has no values list to extend and throws DBAccessException.
            // An empty text fails earlier, with ArgumentException.
            Assert.Throws<DBAccessException>(() => QueryParser.InsertQueryWithTenantContext("insert into Role select * from OtherRole"));
            Assert.Throws<ArgumentException>(() => QueryParser.InsertQueryWithTenantContext(string.Empty));
        }

        [Fact]
        public void TenantConditionJoinsAnExistingWhereBeforeTheLastSemicolon()
        {
            // An existing where condition is wrapped as "( Role_Status = 1)" and joined with "and
            // TenantId = @tenantId" ahead of the final semicolon. Without a where, " where
            // TenantId = @tenantId" is appended.
            Assert.Equal("select * from Role where ( Role_Status = 1) and TenantId = @tenantId;",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("select * from Role where Role_Status = 1;")));
            Assert.Equal("select * from Role where TenantId = @tenantId",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("select * from Role")));
        }

        [Fact]
        public void TenantConditionGoesBeforeAnOrderOrGroupByAndBeforeTheSemicolon()
        {
            // The tenant text goes ahead of order by and group by, and ahead of the trailing
            // semicolon of the delete below, so it stays part of the condition.
            Assert.Equal("select * from Role where ( Role_Status = 1) and TenantId = @tenantId order by Role_Name",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("select * from Role where Role_Status = 1 order by Role_Name")));
            Assert.Equal("select Role_Status, count(*) from Role where TenantId = @tenantId group by Role_Status",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("select Role_Status, count(*) from Role group by Role_Status")));
            Assert.Equal("delete from Role where TenantId = @tenantId;",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("delete from Role;")));
        }

        [Fact]
        public void TenantConditionRestrictsEveryOrTermOfAnExistingWhere()
        {
            // Wrapping the OR in parentheses makes the tenant test apply to both terms. The
            // original "Where" keeps its case.
            Assert.Equal("delete from Role Where ( Role_Status = 0 or Role_Status = 2) and TenantId = @tenantId",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("delete from Role Where Role_Status = 0 or Role_Status = 2")));
        }

        [Fact]
        public void TenantConditionGoesOnTheOuterWhereNotOnASubquerys()
        {
            // The where inside the parenthesised subquery is passed over, and the tenant condition
            // is added to the outer where only.
            Assert.Equal("update Role set Role_Users = (select count(*) from UserRole where UserRole_RoleId = @id) where ( Role_Id = @id) and TenantId = @tenantId",
                QueryParser.AddTenantConditionToQuery(new StringBuilder("update Role set Role_Users = (select count(*) from UserRole where UserRole_RoleId = @id) where Role_Id = @id")));
        }
    }

    /// <summary>The tenant clause that UpdateQuery and DeleteQuery add to a condition holding parentheses or an OR.</summary>
    public class TransactionalQueryTests
    {
        [Fact]
        public void TenantClauseRestrictsTheWholeCondition()
        {
            // With Query and Condition given separately, ToString writes query + " where (" +
            // condition + ") and TenantId = @tenantId". A condition already in parentheses
            // therefore ends up in double ones.
            var update = new UpdateQuery("LibraryTestDb") { Query = new StringBuilder("update Orders set Orders_Status = 0"), Condition = new StringBuilder("(Orders_Status = 1 or Orders_Status = 2)") };
            // The "t1" passed to ToString does not appear in the text; the tenant is referenced as
            // the @tenantId parameter.
            Assert.Equal("update Orders set Orders_Status = 0 where ((Orders_Status = 1 or Orders_Status = 2)) and TenantId = @tenantId", update.ToString("t1"));

            var delete = new DeleteQuery("LibraryTestDb") { Query = new StringBuilder("delete from Orders"), Condition = new StringBuilder("Orders_Id in (@a, @b)") };
            Assert.Equal("delete from Orders where (Orders_Id in (@a, @b)) and TenantId = @tenantId", delete.ToString("t1"));

            var either = new DeleteQuery("LibraryTestDb") { Query = new StringBuilder("delete from Orders"), Condition = new StringBuilder("Orders_Status = 1 OR Orders_Status = 2") };
            Assert.Equal("delete from Orders where (Orders_Status = 1 OR Orders_Status = 2) and TenantId = @tenantId", either.ToString("t1"));
        }

        [Fact]
        public void TenantTextLeavesTheCallersBuildersAsTheyWere()
        {
            var insert = new InsertQuery("LibraryTestDb") { PrimaryTableName = "Orders", Columns = new StringBuilder("(Orders_Id)"), Values = new StringBuilder("(@id)") };
            // The first call's result is discarded. The next call must still give a single
            // TenantId, which shows that the tenant text is not appended to the builders
            // themselves.
            insert.ToString("t1");
            Assert.Equal("Insert into Orders(Orders_Id,TenantId) Values (@id,@tenantId)", insert.ToString("t1"));
            // The Columns builder the caller set still reads "(Orders_Id)".
            Assert.Equal("(Orders_Id)", insert.Columns.ToString());

            // QueryWithCondition is the form that gives the whole statement, condition included,
            // in one builder.
            var update = new UpdateQuery("LibraryTestDb") { QueryWithCondition = new StringBuilder("update Orders set Orders_Status = 0 where Orders_Id = @id") };
            // Two calls in a row give the same text, so neither call changes the query's builders.
            Assert.Equal(update.ToString("t1"), update.ToString("t1"));
            var delete = new DeleteQuery("LibraryTestDb") { Query = new StringBuilder("delete from Orders"), Condition = new StringBuilder("Orders_Id = @id") };
            Assert.Equal(delete.ToString("t1"), delete.ToString("t1"));
        }

        [Fact]
        public void InsertWritesTheTenantColumnItWasGiven()
        {
            // TenantColumn replaces the default TenantId column name; the parameter stays
            // @tenantId.
            var insert = new InsertQuery("LibraryTestDb") { PrimaryTableName = "Orders", TenantColumn = "Orders_TenantId", Columns = new StringBuilder("(Orders_Id)"), Values = new StringBuilder("(@id)") };
            Assert.Equal("Insert into Orders(Orders_Id,Orders_TenantId) Values (@id,@tenantId)", insert.ToString("t1"));
        }
    }

    /// <summary>The select text FetchQuery builds from data scopes, tenant scopes and the caller's filter.</summary>
    public class FetchQueryTests
    {
        /// <summary>
        /// Every FetchQuery test starts from "select * from Orders" with the filter "Orders_Status
        /// = 1"; tests change the scopes, the tenant column or the filter from there.
        /// </summary>
        private static FetchQuery NewQuery(DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
        {
            var query = new FetchQuery("LibraryTestDb", dataScope, entityBasedDataScope);
            query.SelectCondition = new StringBuilder("select * from Orders");
            query.FilterCondition = new StringBuilder("Orders_Status = 1");
            return query;
        }

        [Fact]
        public void DataScopeWrapsItsSelectListAndConditionBehindTheBridge()
        {
            // The data scope's condition refers to @manager. DynamicVariables gives that variable
            // the value o'neil, which holds a quote.
            var dataScope = new DataScope
            {
                Filter = new Filter { SelectList = "select Region_Id from Region", Condition = "Region_Manager = @manager" },
                DynamicVariables = new Dictionary<string, DynamicVariable>
                {
                    { "manager", new DynamicVariable { VariableName = "@manager", DynamicDatascopeValue = new DynamicDatascopeValue { Value = "o'neil" } } }
                }
            };
            // The bridge condition ends in "IN ", and the data scope's select is appended to it in
            // parentheses.
            var bridge = new EntityBasedDataScope { BridgeFilter = new Filter { Condition = "Orders_RegionId IN " } };

            string text = NewQuery(dataScope, bridge).GetCommand().CommandText;

            // The variable is written inline as a quoted literal with its quote doubled: o'neil
            // becomes 'o''neil'. The scope's select list and condition are joined by " Where ",
            // and the filter follows after two spaces and "and".
            Assert.Equal("select * from Orders where Orders_RegionId IN (select Region_Id from Region Where Region_Manager = 'o''neil')  and Orders_Status = 1", text);
        }

        [Fact]
        public void SelectiveTenantScopeLimitsTheRowsToItsTenants()
        {
            var query = NewQuery(null, null);
            query.TenantColumn = "Orders_TenantId";
            // ViewSelectiveTenant holds the already quoted tenant ids that end up inside the IN
            // list.
            query.EntityTenantScope = new EntityTenantScope
            {
                EntityId = "Orders",
                ViewTenantScope = new TenantScope { Id = "98654139-dc8f-e111-95b3-000c29c8e241" },
                ViewSelectiveTenant = "'t1','t2'"
            };

            // The tenant test uses the TenantColumn set above, in parentheses with padding spaces,
            // and is placed ahead of the filter.
            Assert.Equal("select * from Orders where ( Orders_TenantId IN ('t1','t2') ) and Orders_Status = 1", query.ToString());
        }

        [Fact]
        public void WithoutScopesOrFilterTheSelectStaysAsItIs()
        {
            var query = NewQuery(null, null);
            // With no filter and no scopes, nothing is added to the select, not even an empty
            // where.
            query.FilterCondition = null;
            Assert.Equal("select * from Orders", query.ToString());
        }
    }
}
