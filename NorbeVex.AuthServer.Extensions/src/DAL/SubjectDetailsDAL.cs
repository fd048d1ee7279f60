using NorbeVex.Library;
using NorbeVex.DAL;
using System.Text;
using NorbeVex.AuthServer.Extensions.Models;


namespace NorbeVex.AuthServer.Extensions.DAL
{
    public class SubjectDetailsDAL
    {
        /// <summary>
        /// Save subject details
        /// </summary>
        /// <param name="subjectDetails">subject details</param>
        /// <returns>Subject Id</returns>
        public string SaveSubjectDetails(SubjectDetails subjectDetails)
        {
            // The client id is looked up in the same batch: either the tenant's InternalWeb client
            // or a MultiTenantAccess client of the fixed tenant id. With no match, @clientId stays
            // null. The tenant's InternalWeb client is preferred when both match.
            StringBuilder strInsertor = new StringBuilder();
            strInsertor.Append("declare @clientId uniqueidentifier = null; select top(1) @clientId = Id ");
            strInsertor.Append(" from clientdetails where (tenantid = @tenantId and Applicationtypes='InternalWeb' ) ");
            strInsertor.Append(" or (tenantid='B590CD25-3093-DF11-8DEB-001EC9DAB123' and ApplicationTypes='MultiTenantAccess')");
            strInsertor.Append(" order by case when tenantid = @tenantId and Applicationtypes='InternalWeb' then 0 else 1 end; ");
            strInsertor.Append("INSERT [SubjectDetails]([Id], [UserId], [AuthenticationType], [ClientId], [Name], [MembershipId], [TenantId], [ProviderId], [CreatedBy], [CreatedOn], [Status])");
            strInsertor.Append(" VALUES (@id, @userid, @authenticationType, @clientId, @name, @membershipId, @tenantId, @providerUserId, @createdby, getdate(), 1);");

            InsertQuery insQuery = new InsertQuery(GetConnectionStringName());

            insQuery.QueryWithCondition = strInsertor;

            insQuery.AddParameter("@id", subjectDetails.Id);
            insQuery.AddParameter("@userid", subjectDetails.UserId);
            // Stored in the ProviderId column.
            insQuery.AddParameter("@providerUserId", subjectDetails.ProviderUserId);
            insQuery.AddParameter("@authenticationType", subjectDetails.AuthenticationTypeId);
            insQuery.AddParameter("@name", subjectDetails.Name);
            insQuery.AddParameter("@membershipId", subjectDetails.MembershipId);
            // Falls back to the current UserIdentity user when CreatedBy is null.
            insQuery.AddParameter("@createdBy", subjectDetails.CreatedBy ?? UserIdentity.UserId);
            insQuery.AddParameter("@tenantId", subjectDetails.TenantId);

            new DBAccess(GetConnectionStringName()).ExecuteNonQuery(insQuery); 

            // Returns the Id the caller supplied; no id is generated here.
            return subjectDetails.Id.ToString();
        }

        private static string GetConnectionStringName() { return "NorbeVexConnectionString"; }
    }
}
