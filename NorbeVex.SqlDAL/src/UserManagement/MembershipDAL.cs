/*
 * Stores and changes membership accounts (user name, password, security question and answer,
 * email, tenant, approval, lockout and failure counters) in the Membership table, and answers
 * lookups and duplicate checks against it. Almost every write first copies the affected rows into
 * MembershipHistory and then runs the change, with both statements in one ReadCommitted
 * TransactionScope, so the history holds the state before the change and is rolled back with it.
 * Each database call is wrapped between Context.ElevatePrivilege and
 * Context.ClearPrivilegeElevation and runs through the DBAccess "WithOutTenantContext" methods.
 * Filters are built either with named parameters or with quote-escaped literals joined into IN
 * lists. GetSearchQuery and GetMembershipDetailsFromReader are shared by the search and fetch
 * paths.
 */
namespace NorbeVex.SqlDAL.UserManagement
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Configuration;
    using System.Transactions;

    using NorbeVex.DAL;
    using NorbeVex.DAL.UserManagement;
    using NorbeVex.Library;
    using NorbeVex.Model;
    using NorbeVex.Model.UserManagement;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Library.DataAccessLayer;

    using IsolationLevel = System.Transactions.IsolationLevel;

    /// <summary>
    /// Data access class for MembershipDetails. It implements IMembershipDAL and the create, fetch,
    /// search, update, delete and soft-delete hooks of EntityDAL. Every instance and static member
    /// reads the same connection string name from GetConnectionStringName, and the class keeps no
    /// fields, so calls share no state beyond the database and Context.
    /// </summary>
    public class MembershipDAL : EntityDAL<MembershipDetails>, IMembershipDAL
    {
        /// <summary>
        /// Sets Membership_Status to 1 for one membership id. A history copy of the row is written
        /// first, and both statements sit in one transaction, so if either fails neither is kept.
        /// </summary>
        public void ActivateMemberShip(string memberShipId)
        {
            DeleteQuery updateQuery = new DeleteQuery(GetConnectionStringName());
            updateQuery.Query = new StringBuilder("Update Membership set Membership_Status=1 ");
            updateQuery.Condition = new StringBuilder("Membership_Id = @membershipId");

            updateQuery.AddParameter("@membershipId", memberShipId);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            // Privilege is raised before the transaction opens and cleared after it is disposed,
            // so both statements inside run with it raised.
            Context.ElevatePrivilege();
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                // The history insert must run before the update so that MembershipHistory gets the
                // row as it was before the status change.
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(memberShipId));
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                // Without Complete, disposing the scope rolls back both the history insert and the
                // update.
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Approves a single membership by id and also makes it active. History is copied first, in
        /// the same transaction as the update.
        /// </summary>
        public void ApproveMembership(string membershipId)
        {
            DeleteQuery updateQuery = new DeleteQuery(GetConnectionStringName());
            // Both flags are set together, so approving here also reactivates a membership whose
            // status was 0.
            updateQuery.Query = new StringBuilder("Update Membership set Membership_IsApproved=1, Membership_Status = 1 ");
            updateQuery.Condition = new StringBuilder("Membership_Id = @membershipId");

            updateQuery.AddParameter("@membershipId", membershipId);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(membershipId));
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Approves memberships in bulk and returns how many Membership rows the update changed.
        /// The ids passed in are compared with UserDetails.User_UserID and resolved to membership
        /// ids through User_MembershipID, so they are user ids in practice.
        /// </summary>
        public int ApproveMemberships(string[] membershipIds)
        {
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_IsApproved = 1 ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // Only memberships still unapproved are updated. The ids are escaped and joined into a
            // quoted IN list, so ["a","b"] becomes IN ('a','b').
            updateQuery.Condition = new StringBuilder("Membership_IsApproved = 0 AND Membership_Id IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(membershipIds)) + "'))");

            // The history snapshot selects every membership matched through UserDetails. It has no
            // Membership_IsApproved = 0 filter, so rows that the update skips because they are
            // already approved are still copied to history.
            StringBuilder query1 = new StringBuilder();
            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            query1.Append(" WHERE Membership.Membership_ID IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(membershipIds)) + "'))");
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                // An empty id together with a prebuilt query makes CreateMembershipHistory use
                // query1 as is. Privilege is cleared right after, because ExecuteUpdateQuery
                // raises and clears it again on its own.
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1));
                Context.ClearPrivilegeElevation();
                // The returned count comes from the update alone, not from the history insert.
                // Both statements run inside this scope, so they commit or roll back together.
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);
                transaction.Complete();
            }
            return recordAffectedCount;
        }


        /// <summary>
        /// Checks whether a given user name and tenant is already available in the system.
        /// </summary>
        /// <param name="dataSearchRequest">required dataSearchRequest</param>
        /// <returns>returns true, if duplicate otherwise false</returns>
        public bool CheckDuplicateUserName(DataSearchRequest dataSearchRequest)
        {
            // The direct cast needs the search condition to be a UserDetailsSearchCondition; any
            // other type makes the cast throw InvalidCastException before a query is built.
            UserDetailsSearchCondition searchCondition = (UserDetailsSearchCondition)dataSearchRequest.SearchCondition;
            FetchQuery query = new FetchQuery(GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope);
            // A count is enough to decide duplication. The nolock hint reads without waiting on
            // locks, so rows from uncommitted inserts can be counted too.
            query.SelectCondition = new StringBuilder("SELECT Count(Membership_ID) FROM Membership With (nolock)");
            StringBuilder filter = new StringBuilder(" Membership_UserName = @userName ");
            query.AddParameter("@userName", searchCondition.UserName);

            // With no tenant id, the user name is checked across all tenants. With a tenant id,
            // only within that tenant.
            if (!String.IsNullOrEmpty(searchCondition.TenantId))
            {
                filter.Append(" and Membership_TenantID = @tenantId ");
                query.AddParameter("@tenantId", searchCondition.TenantId);
            }

            // Giving a membership id leaves that record out of the count, so an existing user
            // whose own name is unchanged is not reported as its own duplicate.
            if (!String.IsNullOrEmpty(searchCondition.MembershipId))
            {
                filter.Append(" and Membership_Id != @membershipId ");
                query.AddParameter("@membershipId", searchCondition.MembershipId);
            }

            query.FilterCondition = filter;

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            // The scalar is cast straight to int. True is returned for any count of 1 or more.
            int count = (int)dbAccess.ExecuteScalarWithOutTenantContext(query);
            Context.ClearPrivilegeElevation();
            return count > 0;
        }


        /// <summary>
        /// Checks whether a given email is already available in the system.
        /// </summary>
        /// <param name="dataSearchRequest">search request holding the email id to check</param>
        /// <returns>returns true, if duplicate otherwise false</returns>
        public bool CheckDuplicateEmailId(DataSearchRequest dataSearchRequest)
        {
            // Same pattern as CheckDuplicateUserName, but the email is always checked across all
            // tenants, since no tenant filter is added here.
            UserDetailsSearchCondition searchCondition = (UserDetailsSearchCondition)dataSearchRequest.SearchCondition;
            FetchQuery query = new FetchQuery(GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope);
            query.SelectCondition = new StringBuilder("SELECT Count(Membership_ID) FROM Membership With (nolock)");
            StringBuilder filter = new StringBuilder();
            filter.Append(" Membership_EmailID = @emailID ");


            query.AddParameter("@emailID", searchCondition.EmailId);

            // As in the user name check, a membership id excludes that record so that it does not
            // match itself.
            if (!String.IsNullOrEmpty(searchCondition.MembershipId))
            {
                filter.Append(" and Membership_Id != @membershipId ");
                query.AddParameter("@membershipId", searchCondition.MembershipId);
            }

            query.FilterCondition = filter;

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            int count = (int)dbAccess.ExecuteScalarWithOutTenantContext(query);
            Context.ClearPrivilegeElevation();
            return count > 0;
        }


        /// <summary>
        /// Updates last login details
        /// </summary>
        /// <param name="membershipId">membership id</param>
        public void UpdateLoginDetails(string membershipId)
        {
            // Records a successful login. It stamps the login and activity dates with the database
            // clock and clears both failure counters for one membership. No history row is written
            // for this change.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_LastLoginDate = GETDATE() ");
            query.Append(" ,Membership_LastActivityDate = GETDATE()");
            // Resetting both counters here means a successful login wipes out any failed password
            // and failed answer attempts counted before.
            query.Append(" ,Membership_FailedPasswordAttemptCount = 0 ");
            query.Append(" ,Membership_FailedPasswordAnswerAttemptCount = 0 ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder("Membership_ID = @membershipId");
            updateQuery.AddParameter("@membershipId", membershipId);
            
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            // Only a single statement runs inside this scope. Privilege stays raised until the
            // scope has been disposed.
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Updates password and security questing and answer
        /// </summary>
        /// <param name="membershipId">membership id</param>
        /// <param name="password">new password</param>
        /// <param name="securityQuestion">new security question</param>
        /// <param name="securityAnswer">new security answer</param>
        /// <param name="firstLogOn">firs login status</param>

        [Obsolete("This is method will not be available in next release")]
        public void UpdatePasswordAndSecurityAnswer(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn)
        {
            // Forwards to the tenant-aware overload with an empty tenant id. The two overloads
            // behave the same, since the tenantId argument is not read by the overload below.
            this.UpdatePasswordAndSecurityAnswer(membershipId, password, securityQuestion, securityAnswer, firstLogOn, String.Empty);
        }
        /// <summary>
        /// Updates the password and the security question and answer for one membership. It always
        /// clears the lockout, the forced-change flag and both failure counters, whichever values
        /// are supplied.
        /// </summary>
        public void UpdatePasswordAndSecurityAnswer(string membershipId, string password, string securityQuestion, string securityAnswer, bool firstLogOn, string tenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append(" UPDATE Membership SET ");
            // These resets apply on every call, even when password, question and answer are all
            // empty. In that case the call only unlocks the account and clears its counters.
            query.Append(" Membership_IsLockedOut = 0, Membership_IsUserPasswordChangeForced = 0 ");
            query.Append(" , Membership_FailedPasswordAttemptCount = 0 ");
            query.Append(" , Membership_FailedPasswordAnswerAttemptCount = 0 ");

            // When firstLogOn is true, Membership_IsFirstTimeUser is cleared, so later checks no
            // longer see the user as a first-time user.
            if (firstLogOn)
            {
                query.Append(" , Membership_IsFirstTimeUser = 0 ");
            }

            // updateQuery.Query holds the same StringBuilder object as query, so the SET clauses
            // appended below still become part of the statement that runs.
            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder("Membership_ID = @membershipId");
            updateQuery.AddParameter("@membershipId", membershipId);
            
            // Only a non-empty password is written. Writing it also stamps
            // Membership_LastPasswordChangedDate; a null or empty value leaves both columns
            // unchanged.
            if (!String.IsNullOrEmpty(password))
            {
                query.Append(" , Membership_Password = @password, Membership_LastPasswordChangedDate = GETDATE()");
                updateQuery.AddParameter("@password", password);
            }

            // The question and the answer are each optional. An empty value keeps the stored one
            // rather than clearing it.
            if (!String.IsNullOrEmpty(securityQuestion))
            {
                query.Append(" , Membership_PasswordQuestion = @securityQuestion");
                updateQuery.AddParameter("@securityQuestion", securityQuestion);
            }

            if (!String.IsNullOrEmpty(securityAnswer))
            {
                query.Append(" , Membership_PasswordAnswer = @securityAnswer");
                updateQuery.AddParameter("@securityAnswer", securityAnswer);
            }

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                // History is written before the update in the same transaction, so the old
                // password and answer are kept in MembershipHistory.
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(membershipId));
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Updates the Failed Password Attemp
        /// </summary>
        /// <param name="membershipId">membership id</param>
        public void UpdatePasswordFailureAttempt(string membershipId)
        {
            // Adds one to the failed password counter and restamps the window start with the
            // database clock. It throws when no row was updated, for example because the id
            // matches no membership.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_FailedPasswordAttemptCount = Membership_FailedPasswordAttemptCount +1 ");
            query.Append(" , Membership_FailedPasswordAttemptWindowStart = GETDATE() ");

            // UpdateFailureAttempts returns the rows changed by the update only. Zero means the
            // transaction has already completed and committed its history insert before this
            // throw.
            if (UpdateFailureAttempts(membershipId, query) < 1)
            {
                throw new ArgumentException("Failure Password Attempts not updated!");
            }
        }

        /// <summary>
        /// Moves user from one tenant to other tenants
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="tenantId">new tenant id</param>
        public void MoveUser(string userId, string tenantId)
        {
            // Moves a user to another tenant. The membership row is matched through UserDetails by
            // user id, and the user's own UserDetails row is updated in the same transaction.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_TenantID = @tenantId ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // A scalar subquery resolves the user id to its membership id. If the user has no
            // UserDetails row, the subquery yields NULL, the comparison matches nothing, and zero
            // rows change.
            updateQuery.Condition = new StringBuilder(" Membership_ID = (select User_MembershipID from UserDetails where User_UserID = @userId)");
            updateQuery.AddParameter("@userId", userId);
            updateQuery.AddParameter("@tenantId", tenantId);
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                // UpdateTenantId runs inside this scope with privilege still raised, so the two
                // tenant updates commit together or not at all.
                UpdateTenantId(userId, tenantId);
                Context.ClearPrivilegeElevation();
                transaction.Complete();
            }
        }

        /// <summary>
        /// Sets User_TenantId on the UserDetails row for one user id. It opens no transaction and
        /// raises no privilege of its own, and relies on the caller (MoveUser) for both.
        /// </summary>
        private static void UpdateTenantId(string userId, string tenantId)
        {
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE UserDetails set ");
            query.Append(" User_TenantId = @tenantId ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder(" User_UserID = @userId ");
            updateQuery.AddParameter("@userId", userId);
            updateQuery.AddParameter("@tenantId", tenantId);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
        }

        /// <summary>
        /// Updates the Failed Security Question Attemp
        /// </summary>
        /// <param name="membershipId">membership id</param>
        public void UpdatePasswordAnswerFailureAttempt(string membershipId)
        {
            // Same as UpdatePasswordFailureAttempt, but for the security answer counter and its
            // window start.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_FailedPasswordAnswerAttemptCount = Membership_FailedPasswordAnswerAttemptCount +1 ");
            query.Append(" , Membership_FailedPasswordAnswerAttemptWindowStart = GETDATE() ");
            if (UpdateFailureAttempts(membershipId, query) < 1)
            {
                throw new ArgumentException("Failure Password Answer Attempts not updated!");
            }
        }

        /// <summary>
        /// Shared by both failure counters. It attaches the caller's SET clauses to a membership-id
        /// condition, writes history first, and returns the number of rows the update changed.
        /// </summary>
        private static int UpdateFailureAttempts(string membershipId, StringBuilder query)
        {
            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder("Membership_Id = @membershipId");
            updateQuery.AddParameter("@membershipId", membershipId);
            int affectedRows = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(membershipId));
                // Only the update's row count is kept, so the caller's check is not affected by
                // the history insert.
                affectedRows = dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                Context.ClearPrivilegeElevation();
                transaction.Complete();
            }
            return affectedRows;
        }

        /// <summary>
        /// Returns membership details for the given search request
        /// </summary>
        /// <param name="dataSearchRequest">search request</param>
        /// <returns>returns membership details</returns>
        public MembershipDetails GetMembershipDetails(DataSearchRequest dataSearchRequest)
        {
            // Runs the same filter as DoSearch, but returns one record, or null when nothing
            // matches. Unlike DoFetch and DoSearch, it keeps the Password field filled in.
            FetchQuery query = GetSearchQuery(dataSearchRequest);
            // This DBAccess receives the operational tenant id from the request, while most write
            // paths here construct DBAccess without a tenant.
            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), dataSearchRequest.OperationalTenantId);
            Context.ElevatePrivilege();
            Dictionary<string, MembershipDetails> membershipDetailsList = new Dictionary<string, MembershipDetails>();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(query))
            {
                // Privilege is cleared as soon as the reader is open. Reading the rows does not
                // need it.
                Context.ClearPrivilegeElevation();
                while (reader.Read())
                {
                    MembershipDetails membershipDetails = GetMembershipDetailsFromReader(reader);
                    // Rows are keyed by membership id. Add throws if the same id is read twice.
                    membershipDetailsList.Add(membershipDetails.Identifier, membershipDetails);
                }
            }
            if (membershipDetailsList.Count > 0)
            {
                // When more than one row matches, only the entry returned by ElementAt(0) is
                // handed back.
                return membershipDetailsList.ElementAt(0).Value;
            }
            return null;
        }

        /// <summary>
        /// Get the duplicate user names
        /// </summary>
        /// <param name="userNames">user names grouped by tenant id</param>
        /// <returns>returns the already existing user names grouped by tenant id</returns>
        public Dictionary<string, List<string>> GetDuplicateUserNameDetails(Dictionary<string, List<string>> userNames)
        {
            // Takes user names grouped by tenant id and returns the ones that already exist,
            // grouped in the same way. One SELECT is built, with one block per tenant joined by
            // OR.
            FetchQuery query = new FetchQuery(GetConnectionStringName());
            query.SelectCondition = new StringBuilder("select Membership_TenantID,Membership_UserName from Membership ");
            StringBuilder filter = new StringBuilder();

            // The keys are copied to a list before the loop. Inside the loop each key is used only
            // to index into userNames.
            foreach (string val in userNames.Keys.ToList())
            {
                int range = 1;
                StringBuilder query1 = new StringBuilder();
                // User names go into IN lists of at most 1000 values. For 2500 names: range 1
                // gives 2500/1 ≥ 1000 → items 0–999; range 2 gives 1250 ≥ 1000 → items 1000–1999;
                // range 3 gives 833, so the loop stops, and the remainder 500 covers items
                // 2000–2499.
                while ((userNames[val].Count / range) >= 1000)
                {
                    if (query1.Length > 0)
                    {
                        query1.Append(" or ");
                    }
                    // This String.Join overload takes a start index and a count. Each pass joins
                    // 1000 escaped names starting at (range − 1) × 1000.
                    query1.Append(" Membership_UserName in ('" + String.Join("','", EscapeSqlValues(userNames[val]), (range - 1) * 1000, 1000) + "') ");
                    range++;
                }
                // The leftover block is added only when the count is not a multiple of 1000. For
                // 3000 names the three full blocks already cover every name.
                if ((userNames[val].Count % 1000) > 0)
                {
                    if (query1.Length > 0)
                    {
                        query1.Append(" or ");
                    }
                    query1.Append(" Membership_UserName in ('" + String.Join("','", EscapeSqlValues(userNames[val]), (range - 1) * 1000, (userNames[val].Count % 1000)) + "')");
                }
                // Each tenant's block is joined to the previous one with an OR.
                if (filter.Length > 0)
                {
                    filter.Append(" or ");
                }
                // The tenant id is placed as a quoted literal with its quotes doubled. The name
                // blocks are bracketed so that the tenant test applies to all of them.
                filter.Append(" ( Membership_TenantID = '" + EscapeSqlValue(val) + "' and (" + query1 + ")) ");
            }
            query.FilterCondition = filter;

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(query))
            {
                Context.ClearPrivilegeElevation();
                Dictionary<string, List<string>> userDetailList = new Dictionary<string, List<string>>();
                while (reader.Read())
                {
                    // Results are grouped by the tenant id column as read from the database. A
                    // tenant appears in the output only if at least one of its names matched.
                    if (userDetailList.ContainsKey(reader["Membership_TenantID"].ToString()))
                    {
                        userDetailList[reader["Membership_TenantID"].ToString()].Add(reader["Membership_UserName"].ToString());
                    }
                    else
                    {
                        userDetailList.Add(reader["Membership_TenantID"].ToString(), new List<string>() { reader["Membership_UserName"].ToString() });
                    }
                }
                return userDetailList;
            }
        }

        /// <summary>
        /// Get the duplicate email ids by string
        /// </summary>
        /// <param name="emailIds">email ids to check</param>
        /// <returns>returns the email ids that already exist</returns>
        public List<string> GetDuplicateEmailIds(List<string> emailIds)
        {
            // Returns those of the given email ids that already exist in any tenant. It uses the
            // same blocks of 1000 as GetDuplicateUserNameDetails, combined with OR.
            FetchQuery query = new FetchQuery(GetConnectionStringName());
            query.SelectCondition = new StringBuilder("select Membership_EmailID from Membership ");
            int range = 1;
            StringBuilder filter = new StringBuilder();
            // For 1200 ids: range 1 gives 1200 ≥ 1000 → items 0–999; range 2 gives 600, so the
            // loop stops, and the remainder 200 covers items 1000–1199.
            while ((emailIds.Count / range) >= 1000)
            {
                if (filter.Length > 0)
                {
                    filter.Append(" or ");
                }
                filter.Append(" Membership_EmailID in ('" + String.Join("','", EscapeSqlValues(emailIds), (range - 1) * 1000, 1000) + "')");
                range++;
            }
            if ((emailIds.Count % 1000) > 0)
            {
                if (filter.Length > 0)
                {
                    filter.Append(" or ");
                }
                filter.Append(" Membership_EmailID in ('" + String.Join("','", EscapeSqlValues(emailIds), (range - 1) * 1000, (emailIds.Count % 1000)) + "')");
            }
            query.FilterCondition = filter;


            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(query))
            {
                Context.ClearPrivilegeElevation();
                List<string> duplicateEmailIds = new List<string>();
                while (reader.Read())
                {
                    // Each matching row adds its stored email to the list, so an email held by
                    // several memberships appears once for each of them.
                    duplicateEmailIds.Add(reader["Membership_EmailID"].ToString());
                }
                return duplicateEmailIds;
            }
        }

        /// <summary>
        /// Get the duplicate email ids by email and corresponding membership id
        /// </summary>
        /// <param name="membershipDetails">List<MembershipDetails></param>
        /// <returns>Dictionary<string,string></returns>
        public Dictionary<string, string> GetDuplicateEmailMembershipIds(List<MembershipDetails> membershipDetails)
        {
            // For each given membership, looks for another membership that uses the same email,
            // and maps each email found to the id of the membership that holds it.
            FetchQuery query = new FetchQuery(GetConnectionStringName());
            query.SelectCondition = new StringBuilder("select Membership_EmailID, Membership_ID from Membership ");
            StringBuilder filter = new StringBuilder();
            foreach (MembershipDetails membership in membershipDetails)
            {
                if (filter.Length > 0)
                {
                    filter.Append(" or ");
                }

                // Each clause matches the entry's email and excludes the entry's own membership
                // id, so a record never matches itself.
                filter.Append(" ( Membership_EmailID = '" + EscapeSqlValue(membership.EmailId) + "' and Membership_ID != '" + EscapeSqlValue(membership.MembershipId) + "' )");
            }
            query.FilterCondition = filter;

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(query))
            {
                Context.ClearPrivilegeElevation();
                Dictionary<string, string> duplicateEmailIds = new Dictionary<string, string>();
                while (reader.Read())
                {
                    // Add throws if the same email is found on two rows, for example when two
                    // other memberships share it.
                    duplicateEmailIds.Add(reader["Membership_EmailID"].ToString(), reader["Membership_ID"].ToString());
                }
                return duplicateEmailIds;
            }
        }

        /// <summary>
        /// Get the duplicate username and corresponding membership id
        /// </summary>
        /// <param name="membershipDetails">List<MembershipDetails></param>
        /// <returns>Dictionary<string,string></returns>
        public Dictionary<string, string> GetDuplicateUserNameMembershipIds(List<MembershipDetails> membershipDetails)
        {
            // For each given membership, looks for another membership in the same tenant with the
            // same user name, and maps each name found to the id that holds it.
            FetchQuery query = new FetchQuery(GetConnectionStringName());
            query.SelectCondition = new StringBuilder("select Membership_UserName, Membership_ID from Membership ");
            StringBuilder filter = new StringBuilder();
            foreach (MembershipDetails membership in membershipDetails)
            {
                if (filter.Length > 0)
                {
                    filter.Append(" or ");
                }
                // The clause compares Membership_UserName against the entry's UserName.
                filter.Append(" ( Membership_UserName = '" + EscapeSqlValue(membership.UserName) + "' and Membership_ID != '" + EscapeSqlValue(membership.MembershipId) + "' )");
            }
            // Parentheses go around the whole OR chain so that the tenant test below applies to
            // every clause. Without them, "A or B and tenant" would apply the tenant test only to
            // B.
            filter.Insert(0, " (");
            filter.Append(") ");
            // The tenant comes from the first entry alone, so the list must hold at least one
            // entry, and all entries are checked against that tenant.
            filter.Append(" and Membership_TenantID = '" + EscapeSqlValue(membershipDetails[0].TenantCode) + "'");
            query.FilterCondition = filter;


            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
             using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(query))
             {
                 Context.ClearPrivilegeElevation();
                Dictionary<string, string> duplicateUserName = new Dictionary<string, string>();
                while (reader.Read())
                {
                    // As with the email variant, a user name found on two rows makes Add throw.
                    duplicateUserName.Add(reader["Membership_UserName"].ToString(), reader["Membership_ID"].ToString());
                }
                return duplicateUserName;
            }
        }

        /// <summary>
        /// Forces the user password reset
        /// </summary>
        /// <param name="userIds">array of user ids to reset the password</param>
        public bool ForceUserPasswordReset(String[] userIds)
        {
            // Sets the forced-change flag for the memberships of the given user ids, skipping
            // first-time users. History is copied first under the same condition, in the same
            // transaction.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append("Membership_IsUserPasswordChangeForced = 1 ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // Users still marked as first-time are left out of the update.
            updateQuery.Condition = new StringBuilder("Membership_IsFirstTimeUser=0 AND Membership_ID IN ( SELECT User_MembershipID FROM UserDetails WHERE User_UserID in ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");

            StringBuilder query1 = new StringBuilder();
            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            // This history filter repeats the first-time-user test, so history gets exactly the
            // rows that the update changes.
            query1.Append(" WHERE Membership_IsFirstTimeUser=0 AND Membership.Membership_ID IN ( SELECT User_MembershipID FROM UserDetails WHERE User_UserID in ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");

            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(string.Empty, query1));
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                Context.ClearPrivilegeElevation();
                transaction.Complete();
            }

            // The method returns true once the transaction has completed. Any failure reaches the
            // caller as an exception instead.
            return true;
        }

        /// <summary>
        /// Checks whether the password change has been forced for the given user
        /// </summary>
        /// <param name="membershipId">user membership id to check password change forcing</param>
        /// <returns>true if password change has been forced else false</returns>
        public bool IsUserPasswordForcedForChange(string membershipId)
        {
            // Reads the forced-change flag for one membership. It returns false when no row
            // matches.
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = new StringBuilder("SELECT Membership_IsUserPasswordChangeForced FROM Membership");
            fetchQuery.FilterCondition = new StringBuilder(" Membership_ID = @membershipid");
            fetchQuery.AddParameter("@membershipid", membershipId);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                Context.ClearPrivilegeElevation();
                if (reader.Read())
                {
                    // DbHelper.ToBool reads the flag from the first row only.
                    return DbHelper.ToBool(reader, "Membership_IsUserPasswordChangeForced");
                }
            }
            return false;
        }

        /// <summary>
        /// Counts a tenant's memberships split by status. The query goes straight through
        /// CelloDbFactory and a DbCommand, with no DBAccess and no privilege elevation.
        /// </summary>
        public Dictionary<bool, int> GetMembershipCounts(string tenantId)
        {
            string query = @"select Membership_TenantId, Membership_Status, Count(Membership_ID) as UserCount from Membership  where Membership_TenantID = @tenantId group by Membership_TenantID, Membership_Status ";
            Database genericDatabase = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = genericDatabase.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query;
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, genericDatabase, dbCommand);

            Dictionary<bool, int> userCount = new Dictionary<bool, int>();
            using (IDataReader reader = genericDatabase.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // Any status above 0 becomes the key true, and 0 becomes false. For a tenant
                    // with no memberships the dictionary is empty; a tenant with only active users
                    // has only the key true.
                    bool key = DbHelper.ToInt(reader, "Membership_Status") > 0;
                    userCount.Add(key, DbHelper.ToInt(reader, "UserCount"));
                }
            }
            return userCount;
        }
        #region CRUD Operations
        /// <summary>
        /// Inserts a new membership and returns the id that the database generates. The same id is
        /// also written back to the entity's Identifier.
        /// </summary>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            MembershipDetails membershipDetails = (MembershipDetails)dataCreateRequest.Entity;
            if (string.IsNullOrEmpty(membershipDetails.MembershipId))
            {
                membershipDetails.Identifier = Guid.NewGuid().ToString();
            }
            StringBuilder query = new StringBuilder();
            // OUTPUT Inserted.Membership_ID returns the generated key from the same statement, and
            // InsertAndReturnGUIDWithOutTenantContext reads it from the column named
            // "Membership_ID".
            query.Append("INSERT INTO Membership With (rowlock) ");
            query.Append(" (Membership_UserName, Membership_Password, Membership_EmailID, Membership_TenantID, Membership_PasswordQuestion,");
            query.Append(" Membership_PasswordAnswer, Membership_IsApproved,Membership_Comment, Membership_CreationDate,");
            query.Append(" Membership_LastPasswordChangedDate, Membership_LastActivityDate,Membership_IsLockedOut, Membership_LastLockedOutDate,");
            query.Append(" Membership_FailedPasswordAttemptCount, Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,");
            query.Append(" Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser) OUTPUT Inserted.Membership_ID");
            query.Append(" Values(@username, @password, @emailID, @tenantId, @passwordQuestion,@passwordAnswer, @isApproved, @comment,");
            query.Append(" GETDATE(), @lastPasswordChangedDate,@lastActivityDate, @isLockedOut, @lastLockedOutDate,@failedPasswordAttemptCount,");
            query.Append(" @failedPasswordAttemptWindowStart,@failedPasswordAnswerAttemptCount,@failedPasswordAnswerAttemptWindowStart,@status,@firsttimeuser)");

            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
            insertQuery.QueryWithCondition = query;
            DbParameter parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@username";
            parameter.Value = membershipDetails.UserName;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@password";
            parameter.Value = membershipDetails.Password;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@emailID";
            // An empty email is stored as NULL rather than as an empty string. The security
            // question and answer below follow the same rule.
            if (string.IsNullOrEmpty(membershipDetails.EmailId))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = membershipDetails.EmailId;
            }
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = membershipDetails.TenantCode;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@firsttimeuser";
            parameter.Value = membershipDetails.IsFirstTimeUser;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@passwordQuestion";
            if (!string.IsNullOrEmpty(membershipDetails.PasswordQuestion))
            {
                parameter.Value = membershipDetails.PasswordQuestion;
            }
            else
            {
                parameter.Value = DBNull.Value;
            }
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@passwordAnswer";
            if (!string.IsNullOrEmpty(membershipDetails.PasswordAnswer))
            {
                parameter.Value = membershipDetails.PasswordAnswer;
            }
            else
            {
                parameter.Value = DBNull.Value;
            }
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@isApproved";
            parameter.Value = membershipDetails.IsApproved;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@comment";
            // The comment column works the other way: a missing comment is stored as an empty
            // string, not NULL.
            parameter.Value = (!string.IsNullOrEmpty(membershipDetails.Comment)) ? membershipDetails.Comment : string.Empty;
            insertQuery.AddParameter(parameter);

            // A new account starts unlocked, with both failure counters at 0 and the
            // last-password-change, activity, lockout and failure-window dates all NULL. The
            // creation date comes from GETDATE() in the statement.
            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@lastPasswordChangedDate";
            parameter.Value = DBNull.Value;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@lastActivityDate";
            parameter.Value = DBNull.Value;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@isLockedOut";
            parameter.Value = 0;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@lastLockedOutDate";
            parameter.Value = DBNull.Value;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@failedPasswordAttemptCount";
            parameter.Value = 0;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@failedPasswordAttemptWindowStart";
            parameter.Value = DBNull.Value;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@failedPasswordAnswerAttemptCount";
            parameter.Value = 0;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@failedPasswordAnswerAttemptWindowStart";
            parameter.Value = DBNull.Value;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@status";
            // A null Status is stored as true, so a new account is active unless it is explicitly
            // set to false.
            parameter.Value = membershipDetails.Status ?? true;
            insertQuery.AddParameter(parameter);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            membershipDetails.Identifier = dbAccess.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "Membership_ID");
            Context.ClearPrivilegeElevation();
            return membershipDetails.Identifier;
        }

        /// <summary>
        /// Loads one membership by id. When the request has an operational tenant id, the
        /// membership must also belong to that tenant. It returns null when nothing matches, and
        /// never returns the password.
        /// </summary>
        protected override MembershipDetails DoFetch(DataFetchRequest dataFetchRequest)
        {
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
            fetchQuery.SelectCondition = new StringBuilder("SELECT * FROM Membership ");
            fetchQuery.FilterCondition = new StringBuilder(" Membership_ID=@membershipId ");
            if (!string.IsNullOrEmpty(dataFetchRequest.OperationalTenantId))
            {
                fetchQuery.FilterCondition.Append(" AND Membership_TenantID=@tenantId");
                fetchQuery.AddParameter("@tenantId", dataFetchRequest.OperationalTenantId);
            }
            fetchQuery.AddParameter("@membershipId", dataFetchRequest.Identifier);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                MembershipDetails membershipDetails = null;
                if (reader.Read())
                {
                    membershipDetails = GetMembershipDetailsFromReader(reader);
                    // The password is cleared before the entity is handed back, so callers of
                    // DoFetch never see the stored value.
                    membershipDetails.Password = null;
                }
                // Here privilege is cleared only after the row has been read, unlike the other
                // readers, which clear it as soon as the reader opens.
                Context.ClearPrivilegeElevation();
                return membershipDetails;
            }
        }

        /// <summary>
        /// Returns every membership matching the request, keyed by membership id. Each entry's
        /// password is cleared.
        /// </summary>
        protected override Dictionary<string, MembershipDetails> DoSearch(DataSearchRequest dataSearchRequest)
        {
            FetchQuery fetchQuery = GetSearchQuery(dataSearchRequest);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName(),dataSearchRequest.OperationalTenantId);
            
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                Context.ClearPrivilegeElevation();
                Dictionary<string, MembershipDetails> membershipDetailsList = new Dictionary<string, MembershipDetails>();
                while (reader.Read())
                {
                    MembershipDetails membershipDetails = GetMembershipDetailsFromReader(reader);
                    membershipDetails.Password = null;
                    membershipDetailsList.Add(membershipDetails.Identifier, membershipDetails);
                }
                return membershipDetailsList;
            }
        }

        /// <summary>
        /// Builds the SELECT shared by DoSearch and GetMembershipDetails from the request's data
        /// scope, operational tenant, search condition and identifiers.
        /// </summary>
        private static FetchQuery GetSearchQuery(DataSearchRequest dataSearchRequest)
        {
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope, dataSearchRequest.OperationalTenantId);
            fetchQuery.SelectCondition = new StringBuilder("SELECT * FROM Membership ");
            // The filter starts with the always-true "1=1" so that every optional clause below can
            // simply start with AND.
            StringBuilder filter = new StringBuilder(" 1=1 ");
            UserDetailsSearchCondition condition = dataSearchRequest.SearchCondition as UserDetailsSearchCondition;
            if (condition != null)
            {
                // Status and IsApproved only ever narrow the results. When false they add nothing,
                // so inactive or unapproved rows are still returned.
                if (condition.Status)
                {
                    filter.Append(" AND Membership_Status=1 ");
                }
                if (condition.IsApproved)
                {
                    filter.Append(" AND Membership_IsApproved = 1 ");
                }
                if (!string.IsNullOrEmpty(condition.TenantId))
                {
                    // A comma-separated tenant value is turned into an IN list: "t1,t2" is escaped
                    // and then becomes IN ('t1','t2'). A single value goes through the @tenantId
                    // parameter.
                    if (condition.TenantId.Contains(","))
                    {
                        filter.Append(" AND Membership_TenantID in ('" + EscapeSqlValue(condition.TenantId).Replace(",", "','") + "') ");
                    }
                    else
                    {
                        filter.Append(" AND Membership_TenantID = @tenantId");
                        fetchQuery.AddParameter("@tenantId", condition.TenantId);

                    }
                }
                if (!string.IsNullOrEmpty(condition.UserName))
                {
                    if (condition.UserName.Contains(","))
                    {
                        // A comma-separated user name list becomes Unicode literals: "ann,bob"
                        // becomes IN (N'ann',N'bob'). A single name goes through the @userName
                        // parameter.
                        filter.Append(" AND Membership_UserName IN (N'" + EscapeSqlValue(condition.UserName).Replace(",", "',N'") + "')");
                    }
                    else
                    {
                        filter.Append(" AND Membership_UserName = @userName");
                        fetchQuery.AddParameter("@userName", condition.UserName);
                    }
                }
                // The given password is compared with the stored column value as it is, so it must
                // be in the same form in which DoCreate or the update methods stored it.
                if (!string.IsNullOrEmpty(condition.Password))
                {
                    filter.Append(" AND Membership_Password = @password");
                    fetchQuery.AddParameter("@password", condition.Password);
                }

            }
            // One identifier goes through the @id parameter, and several form a quoted IN list. A
            // null or empty array adds no filter.
            if (dataSearchRequest.Identifiers != null && dataSearchRequest.Identifiers.Count() > 0)
            {
                if (dataSearchRequest.Identifiers.Length > 1)
                {
                    filter.Append(" AND Membership_ID in ( '" + String.Join("','", EscapeSqlValues(dataSearchRequest.Identifiers)) + "')");
                }
                else
                {
                    filter.Append(" AND Membership_ID = @id");
                    fetchQuery.AddParameter("@id", dataSearchRequest.Identifiers[0]);
                }

            }
            fetchQuery.FilterCondition = filter;
            return fetchQuery;
        }

        /// <summary>
        /// Overwrites the editable columns of one membership after copying its current row to
        /// history in the same transaction.
        /// </summary>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            MembershipDetails membershipDetails = (MembershipDetails)dataUpdateRequest.Entity;
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET Membership_UserName=@username");
            query.Append(" , Membership_PasswordQuestion=@passwordQuestion");
            query.Append(" , Membership_PasswordAnswer=@passwordAnswer");
            query.Append(" , Membership_Status=@status  ");
            query.Append(" , Membership_IsLockedOut=@isLockedOut  ");
            query.Append(" , Membership_FailedPasswordAttemptCount=@passwordAttemptCount");
            query.Append(" , Membership_FailedPasswordAnswerAttemptCount=@passwordAnswerAttemptCount");
            query.Append(" , Membership_IsFirstTimeUser=@isFirstTimeUser");
            query.Append(" , Membership_IsUserPasswordChangeForced=@isPasswordChangeForced");
            query.Append(" , Membership_EmailID=@emailID");

            // The password is written only when one is supplied, so an entity read with a cleared
            // password can be saved without erasing it. Each optional SET clause is paired with
            // the matching AddParameter check below.
            if (!string.IsNullOrEmpty(membershipDetails.Password))
            {
                query.Append(" , Membership_Password=@password ");
            }
            // GetMembershipDetailsFromReader uses DateTime.MinValue for a NULL date, so an entity
            // read with no change date keeps the stored value here.
            if (!DateTime.MinValue.Equals(membershipDetails.LastPasswordChangedDate))
            {
                query.Append(" , Membership_LastPasswordChangedDate=@lastPasswordChangedDate ");
            }

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder("Membership_ID= @membershipId");
            updateQuery.AddParameter("@membershipId", dataUpdateRequest.Identifier);
            updateQuery.AddParameter("@username", membershipDetails.UserName);
            if (!string.IsNullOrEmpty(membershipDetails.Password))
            {
                updateQuery.AddParameter("@password", membershipDetails.Password);
            }
            if (!DateTime.MinValue.Equals(membershipDetails.LastPasswordChangedDate))
            {
                updateQuery.AddParameter("@lastPasswordChangedDate", membershipDetails.LastPasswordChangedDate);
            }
            // Email, question and answer are always written. An empty value turns the column to
            // NULL rather than keeping the old value.
            if (!string.IsNullOrEmpty(membershipDetails.EmailId))
            {
                updateQuery.AddParameter("@emailID", membershipDetails.EmailId);
            }
            else
            {
                updateQuery.AddParameter("@emailID", DBNull.Value);
            }
            if (!String.IsNullOrEmpty(membershipDetails.PasswordQuestion))
            {
                updateQuery.AddParameter("@passwordQuestion", membershipDetails.PasswordQuestion);
            }
            else
            {
                updateQuery.AddParameter("@passwordQuestion", DBNull.Value);
            }
            if (!String.IsNullOrEmpty(membershipDetails.PasswordAnswer))
            {
                updateQuery.AddParameter("@passwordAnswer", membershipDetails.PasswordAnswer);
            }
            else
            {
                updateQuery.AddParameter("@passwordAnswer", DBNull.Value);
            }
            // A null Status is saved as true, as in DoCreate.
            updateQuery.AddParameter("@status", membershipDetails.Status ?? true);
            updateQuery.AddParameter("@isLockedOut", membershipDetails.IsLockedOut);
            updateQuery.AddParameter("@passwordAttemptCount", membershipDetails.FailedPasswordAttemptCount);
            updateQuery.AddParameter("@passwordAnswerAttemptCount", membershipDetails.FailedPasswordAnswerAttemptCount);
            updateQuery.AddParameter("@isFirstTimeUser", membershipDetails.IsFirstTimeUser);
            updateQuery.AddParameter("@isPasswordChangeForced", membershipDetails.IsUserPasswordChangeForced);

            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(dataUpdateRequest.Identifier));
                dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Hard-deletes one membership after copying it to history. It throws ArgumentException
        /// when no row was deleted.
        /// </summary>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = new StringBuilder("DELETE FROM Membership ");
            deleteQuery.Condition = new StringBuilder("Membership_Id=@membershipId");
            deleteQuery.AddParameter("@membershipId", dataDeleteRequest.Identifier);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(dataDeleteRequest.Identifier));
                if (dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery) < 1)
                {
                    // Throwing inside the scope skips Complete, so the history insert for a
                    // missing row is rolled back as well.
                    throw new ArgumentException("Membership details is not deleted successfully.");
                }
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Soft deletes the Membership record by setting the status flag to false
        /// </summary>
        /// <param name="dataDeleteRequest"></param>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            // Soft-deletes by setting Membership_Status to 0, after a history copy in the same
            // transaction. Unlike DoDelete, it does not check whether a row was changed.
            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = new StringBuilder("Update Membership set Membership_Status = 0 ");
            deleteQuery.Condition = new StringBuilder("Membership_Id=@membershipId");
            deleteQuery.AddParameter("@membershipId", dataDeleteRequest.Identifier);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(dataDeleteRequest.Identifier));
                dbAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery);
                transaction.Complete();
            }
            Context.ClearPrivilegeElevation();
        }

        #endregion

        /// <summary>
        /// Reset password for given user ids
        /// </summary>
        /// <param name="userIds">array of user ids to reset the password</param>
        /// <param name="password">new password</param>
        /// <param name="tenantId">tenant id of the user</param>
        public int ResetPassword(String[] userIds, string password, string tenantId)
        {
            // Sets the given password on the memberships of the given user ids, forces a change at
            // next login and stamps the change date. It returns the number of Membership rows
            // updated.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_Password = @password ");
            query.Append(" ,Membership_IsUserPasswordChangeForced = 1 ");
            query.Append(" ,Membership_LastPasswordChangedDate = getdate() ");


            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // Only active memberships (status 1) are updated. Inactive accounts matched through
            // UserDetails keep their password.
            updateQuery.Condition = new StringBuilder("Membership_Status = 1 AND Membership_Id IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");

            DbParameter parameter = updateQuery.CreateParameter();
            parameter.ParameterName = "@password";
            parameter.Value = password;
            updateQuery.AddParameter(parameter);

            StringBuilder query1 = new StringBuilder();
            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            // The history copy has no status filter, so inactive memberships that the update skips
            // are still copied to history.
            query1.Append(" WHERE Membership.Membership_ID IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1));
                Context.ClearPrivilegeElevation();
                // ExecuteUpdateQuery raises privilege again on its own, which is why the call
                // above cleared it right after the history insert.
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);




                transaction.Complete();
            }
            return recordAffectedCount;
        }

        /// <summary>
        /// Unlocks user accounts
        /// </summary>
        /// <param name="userIds">user ids</param>
        public int UnLockUserAccounts(String[] userIds)
        {
            // Unlocks the memberships of the given user ids and clears both failure counters. It
            // returns the number of rows updated.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_IsLockedOut = 0 ");
            query.Append(" ,Membership_FailedPasswordAttemptCount = 0 ");
            query.Append(" ,Membership_FailedPasswordAnswerAttemptCount = 0 ");


            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // Only accounts that are currently locked are updated, so the count returned is the
            // number actually unlocked. History is copied for every matched account, locked or
            // not.
            updateQuery.Condition = new StringBuilder("Membership_IsLockedOut = 1 AND Membership_Id IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");

            StringBuilder query1 = new StringBuilder();


            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            query1.Append(" WHERE Membership.Membership_ID IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1));
                Context.ClearPrivilegeElevation();
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);
                transaction.Complete();
            }
            return recordAffectedCount;
        }

        /// <summary>
        /// Locks user accounts
        /// </summary>
        /// <param name="userIds">user ids to lock</param>
        public int LockUserAccounts(string[] userIds)
        {
            // Locks the memberships of the given user ids and stamps the lockout date. It returns
            // the number of rows changed.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_IsLockedOut = 1 ");
            query.Append(" , Membership_LastLockedOutDate = GETDATE() ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // Accounts that are already locked are skipped, so they keep their earlier
            // Membership_LastLockedOutDate.
            updateQuery.Condition = new StringBuilder("Membership_Id IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(userIds)) + "')) AND Membership_IsLockedOut = 0");


            StringBuilder query1 = new StringBuilder();
            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            query1.Append(" WHERE Membership.Membership_ID IN (SELECT User_MembershipID FROM UserDetails WHERE User_UserID IN ('" + String.Join("','", EscapeSqlValues(userIds)) + "'))");
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions
             { IsolationLevel = IsolationLevel.ReadCommitted
                 })) {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1));
                Context.ClearPrivilegeElevation();
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);
                transaction.Complete();
            }
            return recordAffectedCount;
        }


        /// <summary>
        /// Locks user accounts by membership id
        /// </summary>
        /// <param name="membershipIds">membership ids to lock</param>
        public int LockUserAccountsByMembershipId(string[] membershipIds)
        {
            // Same as LockUserAccounts, but the given ids are matched directly against
            // Membership_Id instead of being resolved through UserDetails.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_IsLockedOut = 1 ");
            query.Append(" , Membership_LastLockedOutDate = GETDATE() ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // The escaped ids form the IN list directly, and only unlocked accounts are changed.
            updateQuery.Condition = new StringBuilder("Membership_IsLockedOut = 0 AND Membership_Id IN ('" + String.Join("','", EscapeSqlValues(membershipIds)) + "')");


            StringBuilder query1 = new StringBuilder();
            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            query1.Append(" WHERE Membership.Membership_ID IN  ('" + String.Join("','", EscapeSqlValues(membershipIds)) + "')");
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1));
                Context.ClearPrivilegeElevation();
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);
                transaction.Complete();
            }
            return recordAffectedCount;
        }

        /// <summary>
        /// Lock all user accounts
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        public int LockAllUserAccounts(string tenantId)
        {
            // Locks every unlocked membership in one tenant and returns how many were locked. The
            // tenant goes through parameters in both statements.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_IsLockedOut = 1 ");
            query.Append(" , Membership_LastLockedOutDate = GETDATE() ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            updateQuery.Condition = new StringBuilder("Membership_IsLockedOut = 0 AND Membership_TenantID = @tenantId");

            DbParameter parameter = updateQuery.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            updateQuery.AddParameter(parameter);

            StringBuilder query1 = new StringBuilder();
            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            // The history copy covers every membership in the tenant, including those already
            // locked, which the update skips.
            query1.Append(" WHERE Membership.Membership_TenantID = @tenantid");
            // These name/value pairs become parameters of the history insert through
            // CreateMembershipHistory. That query is separate from updateQuery, which carries its
            // own @tenantId.
            Dictionary<string, string> queryParams = new Dictionary<string, string>() { { "@tenantid", tenantId } };
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1, queryParams));
                Context.ClearPrivilegeElevation();
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);
                transaction.Complete();
            }
            return recordAffectedCount;
        }


        /// <summary>
        /// Unlock all user accounts
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        public int UnLockAllUserAccounts(string tenantId)
        {
            // Unlocks every locked membership in one tenant and clears both failure counters. It
            // returns how many were unlocked.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE Membership SET ");
            query.Append(" Membership_IsLockedOut = 0 ");
            query.Append(" ,Membership_FailedPasswordAttemptCount = 0 ");
            query.Append(" ,Membership_FailedPasswordAnswerAttemptCount = 0 ");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = query;
            // The Membership_IsLockedOut = 1 test limits both the change and the returned count to
            // accounts that were locked.
            updateQuery.Condition = new StringBuilder("Membership_IsLockedOut = 1 AND Membership_TenantID = @tenantId");

            DbParameter parameter = updateQuery.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            updateQuery.AddParameter(parameter);

            StringBuilder query1 = new StringBuilder();

            query1.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
            query1.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
            query1.Append(" WHERE Membership.Membership_TenantID = @tenantid");
            Dictionary<string, string> queryParams = new Dictionary<string, string>() { { "@tenantid", tenantId } };
            int recordAffectedCount = 0;
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQueryWithOutTenantContext(CreateMembershipHistory(String.Empty, query1, queryParams));
                Context.ClearPrivilegeElevation();
                recordAffectedCount = ExecuteUpdateQuery(updateQuery);
                transaction.Complete();
            }
            return recordAffectedCount;
        }

        /// <summary>
        /// Executes the Update Query
        /// </summary>
        /// <param name="updateQuery">updateQuery</param>
        private static int ExecuteUpdateQuery(UpdateQuery updateQuery)
        {
            // Runs one update with privilege raised and returns the row count. It opens no
            // transaction, so it joins the caller's TransactionScope when one is active.
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            int affectedRows = dbAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
            Context.ClearPrivilegeElevation();
            return affectedRows;
        }

        /// <summary>
        /// Validates whether an active user with the given user name exists in the given tenant
        /// </summary>
        /// <param name="tenantId">tenant id which should be used for validation</param>
        /// <param name="userName">user name which should be used for validation</param>
        /// <param name="connectionStringSettings">connection string settings object</param>
        /// <returns>returns true, if success otherwise false</returns>
        public bool ValidateWcfUser(string tenantId, string userName, ConnectionStringSettings connectionStringSettings)
        {
            // Returns true when an active membership with this user name exists in this tenant.
            // The query goes straight to the database, without DBAccess or privilege elevation.
            String query = @"SELECT COUNT(*) FROM Membership WHERE Membership_Status = 1 AND Membership_UserName = @userName AND Membership_TenantId = @tenantId";
            Database database = null;
            // With no connection settings, the database is created from the same named connection
            // string that GetConnectionStringName returns. Otherwise the given settings are used.
            if (connectionStringSettings == null)
              database = CelloDbFactory.CreateDataBase("NorbeVexConnectionString");
            else
              database = CelloDbFactory.CreateDataBase(connectionStringSettings);

            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = query;
            command.CommandType = CommandType.Text;

            DbHelper.AddParameter("@userName", userName, database, command);
            DbHelper.AddParameter("@tenantId", tenantId, database, command);
            // COUNT(*) is converted to a 16-bit integer, and any count above 0 means the user is
            // valid.
            return (Convert.ToInt16(database.ExecuteScalar(command), CultureInfo.InvariantCulture) > 0);
        }

        /// <summary>
        /// Every query in this class goes through this single connection string name.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Doubles every single quote so the value stays one literal when placed inside '...' in
        /// the SQL text. For example, O'Brien becomes O''Brien. Null is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes each value with EscapeSqlValue into a new array that String.Join can take. A
        /// null input gives null.
        /// </summary>
        private static string[] EscapeSqlValues(IEnumerable<string> values)
        {
            return values == null ? null : values.Select(value => EscapeSqlValue(value)).ToArray();
        }

        /// <summary>
        /// Maps one Membership row to a MembershipDetails, filling both MembershipId and Identifier
        /// from Membership_ID. DBNull turns into an empty string through ToString, so the guarded
        /// fields get DateTime.MinValue, 0 or false when NULL.
        /// </summary>
        private static MembershipDetails GetMembershipDetailsFromReader(IDataReader reader)
        {
            MembershipDetails membershipDetails = new MembershipDetails();
            membershipDetails.MembershipId = reader["Membership_ID"].ToString();
            membershipDetails.Identifier = reader["Membership_ID"].ToString();
            membershipDetails.UserName = reader["Membership_UserName"].ToString();
            // The password is always copied here. DoFetch and DoSearch clear it afterwards, while
            // GetMembershipDetails does not.
            membershipDetails.Password = reader["Membership_Password"].ToString();
            membershipDetails.EmailId = reader["Membership_EmailID"].ToString();
            membershipDetails.PasswordQuestion = reader["Membership_PasswordQuestion"].ToString();
            membershipDetails.PasswordAnswer = reader["Membership_PasswordAnswer"].ToString();
            membershipDetails.TenantCode = reader["Membership_TenantID"].ToString();
            // Status and IsFirstTimeUser, like IsUserPasswordChangeForced below, are converted
            // directly, with no empty-value fallback.
            membershipDetails.Status = Convert.ToBoolean(reader["Membership_Status"], CultureInfo.InvariantCulture);
            membershipDetails.IsFirstTimeUser = Convert.ToBoolean(reader["Membership_IsFirstTimeUser"], CultureInfo.InvariantCulture);
            membershipDetails.Comment = reader["Membership_Comment"].ToString();
            // An empty string from ToString means the column was NULL. That case becomes
            // DateTime.MinValue, which DoUpdate takes as "do not write this date".
            membershipDetails.CreationDate = string.IsNullOrEmpty(reader["Membership_CreationDate"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_CreationDate"]);
            membershipDetails.LastLogonDate = string.IsNullOrEmpty(reader["Membership_LastLoginDate"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_LastLoginDate"]);
            membershipDetails.LastActivityDate = string.IsNullOrEmpty(reader["Membership_LastActivityDate"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_LastActivityDate"]);
            membershipDetails.LastLockedOutDate = string.IsNullOrEmpty(reader["Membership_LastLockedOutDate"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_LastLockedOutDate"]);
            membershipDetails.LastPasswordChangedDate = string.IsNullOrEmpty(reader["Membership_LastPasswordChangedDate"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_LastPasswordChangedDate"]);
            membershipDetails.IsApproved = (string.IsNullOrEmpty(reader["Membership_IsApproved"].ToString())) ? false : Convert.ToBoolean(reader["Membership_IsApproved"], CultureInfo.InvariantCulture);
            membershipDetails.IsLockedOut = (string.IsNullOrEmpty(reader["Membership_IsLockedOut"].ToString())) ? false : Convert.ToBoolean(reader["Membership_IsLockedOut"], CultureInfo.InvariantCulture);
            membershipDetails.FailedPasswordAttemptCount = (string.IsNullOrEmpty(reader["Membership_FailedPasswordAttemptCount"].ToString())) ? 0 : Convert.ToInt32(reader["Membership_FailedPasswordAttemptCount"], CultureInfo.InvariantCulture);
            membershipDetails.FailedPasswordAttemptWindowStart = (string.IsNullOrEmpty(reader["Membership_FailedPasswordAttemptWindowStart"].ToString())) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_FailedPasswordAttemptWindowStart"]);
            membershipDetails.FailedPasswordAnswerAttemptCount = (string.IsNullOrEmpty(reader["Membership_FailedPasswordAnswerAttemptCount"].ToString())) ? 0 : Convert.ToInt32(reader["Membership_FailedPasswordAnswerAttemptCount"], CultureInfo.InvariantCulture);
            membershipDetails.FailedPasswordAnswerAttemptWindowStart = (string.IsNullOrEmpty(reader["Membership_FailedPasswordAnswerAttemptWindowStart"].ToString())) ? DateTime.MinValue : Convert.ToDateTime(reader["Membership_FailedPasswordAnswerAttemptWindowStart"]);
            membershipDetails.IsUserPasswordChangeForced = Convert.ToBoolean(reader["Membership_IsUserPasswordChangeForced"], CultureInfo.InvariantCulture);
            return membershipDetails;
        }

        /// <summary>
        /// Builds the history insert that copies rows from Membership into MembershipHistory. A
        /// prebuilt query wins over membershipId, and its optional parameters are added as given.
        /// Otherwise a single row is copied by id.
        /// </summary>
        private static InsertQuery CreateMembershipHistory(string membershipId, StringBuilder builtQuery = null, Dictionary<string, string> queryParameters = null)
        {
            InsertQuery membershipHistoryQuery = new InsertQuery(GetConnectionStringName());

            if (builtQuery != null)
            {
                // With a prebuilt query, membershipId is ignored, so bulk callers pass
                // String.Empty.
                membershipHistoryQuery.QueryWithCondition = builtQuery;
                if (queryParameters != null)
                {
                    foreach (KeyValuePair<string, string> val in queryParameters)
                    {
                        DbParameter count = membershipHistoryQuery.CreateParameter();
                        count.ParameterName = val.Key;
                        count.Value = val.Value;
                        membershipHistoryQuery.AddParameter(count);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(membershipId))
            {
                // The single-row form selects the same column list, in the same order, as the bulk
                // queries, filtered on @membershipid.
                StringBuilder query = new StringBuilder();
                query.Append("INSERT INTO MembershipHistory (Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced)");
                query.Append("SELECT Membership_ID,Membership_TenantID,Membership_UserName,Membership_EmailID,Membership_Comment,Membership_Password,Membership_PasswordQuestion,Membership_PasswordAnswer,Membership_IsApproved,Membership_LastActivityDate,Membership_LastLoginDate,Membership_LastPasswordChangedDate,Membership_CreationDate,Membership_IsLockedOut,Membership_LastLockedOutDate,Membership_FailedPasswordAttemptCount,Membership_FailedPasswordAttemptWindowStart,Membership_FailedPasswordAnswerAttemptCount,Membership_FailedPasswordAnswerAttemptWindowStart,Membership_Status,Membership_IsFirstTimeUser,Membership_IsUserPasswordChangeForced FROM Membership");
                query.Append(" WHERE Membership.Membership_ID = (@membershipid)");
                membershipHistoryQuery.QueryWithCondition = query;

                DbParameter param = membershipHistoryQuery.CreateParameter();
                param.ParameterName = "@membershipid";
                param.Value = membershipId;
                membershipHistoryQuery.AddParameter(param);
            }
            // When neither a prebuilt query nor a membership id is given, the InsertQuery is
            // returned with no query text assigned.
            return membershipHistoryQuery;
        }

        /// <summary>
        /// Returns membership details for given membership user
        /// </summary>        
        /// <param name="userName">user name</param>
        /// <returns>returns membership details</returns>
        public Dictionary<string, string> GetMembershipDetailsByUserName(string userName)
        {
            // A null or empty user name returns null without touching the database.
            if (String.IsNullOrEmpty(userName))
            {
                return null;
            }

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = new StringBuilder("SELECT Membership_TenantID FROM Membership ");
            fetchQuery.FilterCondition = new StringBuilder(" Membership_UserName=@userName ");
            fetchQuery.AddParameter("@userName", userName);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            // Only the first scalar is read, so when the user name exists in several tenants just
            // one tenant id is returned. A null scalar becomes an empty string through
            // Convert.ToString.
            String tenantId = Convert.ToString(dbAccess.ExecuteScalar(fetchQuery));
            Context.ClearPrivilegeElevation();
            return new Dictionary<string, string> { 
                { userName, tenantId }
            };
        }
    }
}
