using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using NorbeVex.DAL.MasterDataManagement;
using NorbeVex.Library.Configuration;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.MasterDataManagement;
using NorbeVex.Tests.SqlServer;
using NorbeVex.Tests.TormeLia;
using Xunit;

namespace NorbeVex.Tests.SqlDAL
{
    /// <summary>
    /// The master data DAL as MasterDataService asks for it, with TormeLia's masterDataConfiguration (its
    /// Web.config, in an application host of the site), and the tables the section names
    /// (Database/068_ProjectManagement.sql) on the SQL Server stand-in.
    /// </summary>
    public class MasterDataDALTests
    {
        [Fact]
        public void TheSitesMasterDataDalEndsAtTheLicenceRefusalAndEachTableHoldsTheColumnsTheSectionNames()
        {
            string[] found = ViewCompilationTests.InSiteHost<MasterDataSite>(ViewCompilationTests.Site(), site => site.Read());

            Assert.Equal(typeof(LicenseException).FullName, found[0]);
            // The names the project screens ask MasterDataHelper for.
            Assert.Equal(new[] { "Priority", "TaskGroup", "TaskType" }, found.Skip(1).Select(line => line.Split(':')[0]));
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                foreach (string[] master in found.Skip(1).Select(line => line.Split(':')))
                {
                    var columns = new List<string>();
                    using (var reader = new SqlCommand("SELECT TOP 1 * FROM " + master[1], connection).ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++) columns.Add(reader.GetName(i));
                    }
                    // The DAL drops, without a word, a value whose column the table lacks.
                    Assert.Empty(master[2].Split(',').Where(name => name != "").Except(columns));
                }
            }
        }
    }

    /// <summary>Runs in the site's application domain, as the site's services run.</summary>
    public sealed class MasterDataSite : InSiteWork
    {
        /// <summary>The DAL's refusal, then each master data as "name:table:columns".</summary>
        public string[] Read()
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
            var found = new List<string>();
            try
            {
                DALImplementationFactory.GetDALImplementation(typeof(IMasterDataDAL<GenericMasterData>));
                found.Add("no refusal");
            }
            catch (Exception ex)
            {
                found.Add(ex.GetBaseException().GetType().FullName);
            }
            foreach (MasterDataElement element in ((MasterDataConfiguration)ConfigurationManager.GetSection("masterDataConfiguration")).MasterData)
            {
                AuditFieldInformation audit = element.AuditInformation;
                var columns = new List<string> { audit.PrimaryColumn, audit.StatusColumn, audit.TenantColumn, audit.AddedBy, audit.AddedOn, audit.UpdatedBy, audit.UpdatedOn };
                columns.AddRange(element.Columns.Select(column => column.Name));
                string table = ConfigurationManager.ConnectionStrings[element.ConnectionstringNameProperty] == null ? "no connection string" : element.TableNameProperty;
                found.Add(element.Name + ":" + table + ":" + string.Join(",", columns));
            }
            return found.ToArray();
        }
    }
}
