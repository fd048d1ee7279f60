/*
 * Provides report and report-object operations on top of an IReportDAL, resolving the DAL, the
 * access-control service and other services afresh on each call, so the class holds no state of
 * its own. Most methods follow one path: guard the arguments, check a report privilege (Add, Edit,
 * Delete or View), call the DAL, and rethrow any DbException as a ReportBuilderException that
 * carries the database message. Writes that touch a report and its objects together run inside one
 * ReadCommitted TransactionScope, so they commit or roll back as a unit; reads that assemble a
 * report with its objects also share one. Object types come through the cache in
 * GetReportObjectTypes and feed GetReport and GetAllTypeBasedSources. The batch AddReportObject
 * creates or updates each object's source through an IDataSource before inserting the object.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ReportBuilder.DAL;
using NorbeVex.ReportBuilder.Model;
using NorbeVex.ReportBuilder.ServiceContracts;
using NorbeVex.Reporting.DataSources;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.ServiceContracts;
using NorbeVex.ServiceContracts.AccessControlManagement;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Transactions;

namespace NorbeVex.ReportBuilder.Services
{
    /// <summary>
    /// Services for Accessing Report Builder services information
    /// </summary>
    public class ReportService : IReportService
    {
        /// <summary>
        /// To get all reports that use the given source
        /// </summary>
        /// <param name="tenantId">tenant identifier</param>
        /// <param name="sourceId">source identifier</param>
        /// <returns>dictionary of reports</returns>
        public Dictionary<string, Report> GetAllReportsBySourceId(string tenantId, string sourceId)
        {
            // Both ids are checked before any data access; no privilege check runs in this method,
            // so the DAL call follows the guards directly.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("sourceId", sourceId, false);

            try
            {
                // The DAL implementation is fetched from the factory on every call rather than
                // kept in a field, and each method here does the same.
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.GetAllReportsBySourceId(tenantId, sourceId);
            }
            catch (DbException ex)
            {
                // Only DbException is translated: the message starts with the database error text,
                // and the original exception is kept as the inner exception. Any other exception
                // reaches the caller unchanged.
                throw new ReportBuilderException(string.Format("{0} Exception Occured while getting all reports by SourceId", ex.Message), ex);
            }
        }

        /// <summary>
        /// To add the report
        /// </summary>
        /// <param name="report">report</param>
        /// <returns>Report Id</returns>
        public string AddReport(Report report)
        {
            // The report, its TenantId and its Name must be present before the privilege check,
            // because the name is needed for the duplicate-name check below.
            Guard.Null("report", report, false);
            Guard.NullOrEmpty("report.TenantId", report.TenantId, true);
            Guard.NullOrEmpty("report.Name", report.Name, true);
            // The AddReport privilege is checked before any transaction is opened, so a denied
            // caller causes no database work.
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            //Check for Add Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.AddReport))
                throw new UnauthorizedAccessException("Permission to add report is denied");
            try
            {
                // The scope uses ReadCommitted isolation, and with Required it joins an ambient
                // transaction if the caller already has one; otherwise it starts a new one.
                TransactionOptions options = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, options))
                {
                    IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                    // Null is passed as the third argument, so no existing report is excluded and
                    // any report in the tenant with this name counts. Throwing here leaves the
                    // scope uncompleted, and disposing it rolls the transaction back.
                    bool isDuplicate = dal.CheckDuplicateReportName(report.Name, report.TenantId, null);
                    if (isDuplicate)
                        throw new DuplicateReportNameException(string.Format("The Report Name {0} already exists", report.Name));
                    // The report row is inserted first because its returned id is needed to link
                    // the objects to it.
                    string reportId = dal.AddReport(report);
                    if (report.ReportObjects != null && report.ReportObjects.Count > 0)
                    {
                        // Each object is stamped with the new report id before the batch insert,
                        // so every object points to this report. A null or empty collection skips
                        // the object insert entirely.
                        foreach (var col in report.ReportObjects)
                            col.Value.ReportId = reportId;
                        dal.AddReportObject(report.ReportObjects);
                    }
                    // Complete marks the scope for commit. If the object insert throws, this line
                    // is never reached, and the report insert rolls back together with the
                    // objects.
                    scope.Complete();
                    // Returning inside the using block still disposes the scope after Complete,
                    // and that disposal commits the transaction.
                    return reportId;
                }
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while adding the Report Object to name{1}", ex.Message, report.Name), ex);
            }
        }

        /// <summary>
        /// To delete the report based on report id
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>number of reports deleted</returns>
        public int DeleteReport(string reportId, string tenantId)
        {
            // Both ids are guarded before the Delete privilege is checked.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("reportId", reportId, false);
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            //Check for Delete Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.DeleteReport))
                throw new UnauthorizedAccessException("Permission to delete the report is denied");

            try
            {
                // This is a single DAL call with no transaction scope, and the returned count is
                // whatever the DAL reports as deleted.
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.DeleteReport(reportId, tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception occured while deleting the report", ex.Message), ex);
            }
        }

        /// <summary>
        /// To get all the reports from the data source available
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>List of Reports</returns>
        public Dictionary<string, Report> GetAllReports(string tenantId)
        {
            // tenantId is not guarded here, so the privilege check is the first step.
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view all reports is denied");
            try
            {
                Dictionary<string, Report> reports;
                TransactionOptions option = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                // The report list and every report's objects are read under one ReadCommitted
                // transaction.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                    reports = dal.GetAllReports(tenantId); // Get all reports
                    // GetReportObjects is called once per report, so N reports mean N+1 DAL calls.
                    // Each lookup uses the report's own TenantId rather than the tenantId
                    // argument.
                    foreach (var report in reports) // Get all report objects of all the reports 
                        report.Value.ReportObjects = dal.GetReportObjects(report.Key, report.Value.TenantId);
                    scope.Complete();
                }
                // The scope is disposed before the return. An empty dictionary from the DAL is
                // returned as it is, with no object lookups made.
                return reports;
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception occured while getting all reports", ex.Message), ex);
            }
        }

        /// <summary>
        /// To get shallow detail (without report columns)
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>report</returns>
        public Report GetShallowReportDetail(string reportId, string tenantId)
        {
            // Returns only what the DAL's GetReport gives back, with no report objects or columns
            // loaded and no transaction. GetReport below adds both.
            Guard.NullOrEmpty("reportId", reportId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Check for View Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view report is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.GetReport(reportId, tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("The Exception : {0} Occured while fetching the Report", ex.Message));
            }
        }

        /// <summary>
        /// To get report based on report id
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>report object</returns>
        public Report GetReport(string reportId, string tenantId)
        {
            // Builds the full report in two phases. First comes a transactional read of the report
            // and its objects. Then, outside the transaction, each object's type is resolved and,
            // for one type, its columns are loaded.
            Guard.NullOrEmpty("reportId", reportId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Check for View Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view report is denied");
            try
            {
                Report report;
                TransactionOptions option = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                    // The report and its objects are read inside the same transaction.
                    report = dal.GetReport(reportId, tenantId);
                    // A missing report completes the scope before throwing, so disposal commits
                    // the read instead of rolling it back. The thrown ReportBuilderException is
                    // not a DbException, so the catch below lets it pass to the caller.
                    if (report == null)
                    {
                        scope.Complete();
                        throw new ReportBuilderException("Exception Occured While getting the Report");
                    }
                    report.ReportObjects = dal.GetReportObjects(reportId, tenantId);
                    scope.Complete();
                }
                // Enrichment runs after the scope is disposed, so calls to the table source
                // service do not join the report transaction. A null or empty object collection
                // skips this part.
                if (report.ReportObjects != null && report.ReportObjects.Count >= 1)
                {
                    ITableSourceService tableSrv = (ITableSourceService)ServiceLocator.GetServiceImplementation(typeof(ITableSourceService));
                    // The types come from GetReportObjectTypes, which serves them from the cache
                    // when it can. Each dictionary key is matched against an object's TypeId.
                    Dictionary<string, ReportObjectType> reportObjectTypes = this.GetReportObjectTypes();
                    foreach (KeyValuePair<string, ReportObject> reportObject in report.ReportObjects)
                    {
                        // Objects whose TypeId is not a known key, or that have no SourceId, keep
                        // their ObjectType and ReportColumns unchanged.
                        if (reportObjectTypes.ContainsKey(reportObject.Value.TypeId) && !string.IsNullOrEmpty(reportObject.Value.SourceId))
                        {
                            reportObject.Value.ObjectType = reportObjectTypes[reportObject.Value.TypeId];
                            // Only objects of this one fixed type id, compared ignoring case, get
                            // their result columns loaded from the table source service.
                            if (reportObject.Value.TypeId.Equals("A0DFECED-33F3-4DE1-91C4-3203E5EB2194", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // A DataSourceException from the column fetch is swallowed, so the
                                // report is still returned when a source cannot be reached. That
                                // object's ReportColumns stay as they were before the call.
                                try
                                {
                                    reportObject.Value.ReportColumns = tableSrv.GetTableResultColumns(reportObject.Value.ReportId, reportObject.Key, reportObject.Value.SourceId, report.TenantId);
                                }
                                catch (DataSourceException)
                                {
                                    //Ignore when Connection to the SourceId failed
                                }
                            }
                        }
                    }
                }
                return report;
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while Getting the Report", ex.Message), ex);
            }
        }

        /// <summary>
        /// To get the report object types from the datasource
        /// </summary>
        /// <returns>Report Object Types</returns>
        public Dictionary<string, ReportObjectType> GetReportObjectTypes()
        {
            // There is no guard or privilege check here, so GetReport and GetAllTypeBasedSources
            // can call this internally without a second check.
            try
            {
                Dictionary<string, ReportObjectType> objectTypes = ReportCacheService.GetReportObjectTypesFromCache();
                // A null or empty cached dictionary counts as a miss and falls through to the
                // database. An empty DAL result is still handed to the cache, so the next call
                // queries the DAL again.
                if (objectTypes != null && objectTypes.Count > 0)
                    return objectTypes;
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                objectTypes = dal.GetReportObjectTypes();
                // The DAL result is cached before it is returned, so later calls skip the database
                // for as long as the cache returns entries.
                ReportCacheService.AddReportObjectTypesToCache(objectTypes);
                return objectTypes;
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while getting report object types", ex.Message), ex);
            }
        }

        /// <summary>
        /// To get the reports list
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>List of reports</returns>
        public Dictionary<string, Report> GetReportsList(string tenantId)
        {
            // Like GetAllReports, this checks the View privilege without guarding tenantId. It
            // returns the DAL list directly, with no report objects loaded and no transaction.
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view all the reports is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.GetReportsList(tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while getting reports list", ex.Message), ex);
            }
        }

        /// <summary>
        /// To update the report
        /// </summary>
        /// <param name="report">report</param>
        /// <returns>number of records updated</returns>
        public int UpdateReport(Report report)
        {
            // The report and its Identifier are guarded before the Edit privilege is checked.
            Guard.Null("report", report, false);
            Guard.NullOrEmpty("report.Identifier", report.Identifier, true);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Check for Edit Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.EditReport))
                throw new UnauthorizedAccessException("Permission to edit or update report is denied");
            try
            {
                // This is only an initial value; any path that reaches the return has already
                // assigned the DAL's count.
                int status = -1;
                TransactionOptions option = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                    // AddReport passes null here, but this call passes the report's ReportId as
                    // the third argument of the duplicate check. A duplicate throws inside the
                    // scope, which then rolls back.
                    bool isDuplicate = dal.CheckDuplicateReportName(report.Name, report.TenantId, report.ReportId);
                    if (isDuplicate)
                        throw new DuplicateReportNameException(string.Format("The Report Name {0} already exists", report.Name));
                    status = dal.UpdateReport(report);
                    // The objects are updated in the same transaction by calling the DAL directly.
                    // This does not go through UpdateReportObjects below, so no columns are
                    // disassociated when an object's source changes.
                    if (report.ReportObjects != null && report.ReportObjects.Count > 0)
                        dal.UpdateReportObjects(report.ReportObjects);
                    scope.Complete();
                }
                // The returned count comes from the DAL's UpdateReport alone; object updates do
                // not add to it.
                return status;
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while updating the report", ex.Message), ex);
            }
        }

        /// <summary>
        /// To get the all type based sources available
        /// </summary>
        /// <param name="sourceType">source type</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>type based source</returns>
        public Dictionary<string, IObjectSource> GetAllTypeBasedSources(string sourceType, string tenantId)
        {
            try
            {
                // Maps a type name to its data sources: sourceType is compared with each type's
                // Name, ordinally and ignoring case, so "abc" matches a type named "ABC".
                Dictionary<string, ReportObjectType> types = this.GetReportObjectTypes();
                ReportObjectType sourceObjectType = (types == null || string.IsNullOrEmpty(sourceType))
                    ? null
                    : types.Values.FirstOrDefault(t => t != null && string.Equals(t.Name, sourceType, StringComparison.OrdinalIgnoreCase));
                // A null, empty or unknown sourceType throws here. That exception is not a
                // DbException, so it reaches the caller as it is. No privilege check runs in this
                // method.
                if (sourceObjectType == null)
                    throw new ReportBuilderException(string.Format("The Source Type {0} is not a known report object type", sourceType));
                // ObjectHelpers.GetTypeObject turns the matched type's Name into an object, which
                // is cast to IDataSource. If that object is not an IDataSource, the cast throws
                // InvalidCastException.
                return ((IDataSource)ObjectHelpers.GetTypeObject(sourceObjectType.Name)).GetAllSources(tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while Getting All the Type Based Sources", ex.Message), ex);
            }
        }

        /// <summary>
        /// To add report object
        /// </summary>
        /// <param name="reportObject">report object</param>
        /// <returns>report object id</returns>
        public string AddReportObject(ReportObject reportObject)
        {
            // The object must name its report and tenant. Unlike the list overload, this one does
            // not touch the object's SourceObject and writes no source.
            Guard.Null("reportObject", reportObject, false);
            Guard.NullOrEmpty("reportObject.ReportId", reportObject.ReportId, false);
            Guard.NullOrEmpty("reportObject.TenantId", reportObject.TenantId, false);
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Check for Add Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.AddReport))
                throw new UnauthorizedAccessException("Permission to add report object is denied");
            try
            {
                // This is a single insert with no transaction scope, and the DAL's returned id is
                // handed back as it is.
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.AddReportObject(reportObject);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while Adding report object", ex.Message), ex);
            }
        }

        /// <summary>
        /// To add report object
        /// </summary>
        /// <param name="reportObjects">The Report Object</param>
        /// <returns>Report Object Ids</returns>
        public List<string> AddReportObject(List<ReportObject> reportObjects)
        {
            // Only the list itself is guarded here; the per-item checks come after the privilege
            // check.
            Guard.Null("reportObjects", reportObjects, false);
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Check for Add Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.AddReport))
                throw new UnauthorizedAccessException("Permission to add report object is denied");
            // Any item that is missing a ReportId or TenantId rejects the whole batch before
            // anything is written.
            if (reportObjects.Where(reportobj => string.IsNullOrEmpty(reportobj.ReportId) || string.IsNullOrEmpty(reportobj.TenantId)).Count() > 0)
                throw new ReportBuilderException("Report Objects Contain Partial Information.. Try Saving With all necessary data");
            try
            {
                List<string> reportObjectIds = new List<string>();
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                // The types are read from the DAL directly, not through the cached
                // GetReportObjectTypes, and outside the transaction below. A null or empty result
                // stops the batch before any write.
                Dictionary<string, ReportObjectType> types = dal.GetReportObjectTypes();
                if (Helpers.IsNullOrEmpty(types))
                    throw new ReportBuilderException("Exception Occured While Fetching the Report Object Types");
                TransactionOptions option = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    // Items are handled in list order. Each item's source is written before its
                    // report object, so a newly created SourceId is already set on the object when
                    // the object is inserted.
                    foreach (ReportObject reportObject in reportObjects)
                    {
                        // Items without a TypeId skip source handling and are inserted as they
                        // are.
                        if (!string.IsNullOrEmpty(reportObject.TypeId))
                        {
                            // Single needs exactly one type whose Id matches, ignoring case. No
                            // match, or more than one, throws InvalidOperationException, which is
                            // not caught here, so the scope is disposed uncompleted and the
                            // batch's earlier work rolls back.
                            IDataSource dataSource = (IDataSource)ObjectHelpers.GetTypeObject((types.Values.ToList().Single(p => p.Id.Equals(reportObject.TypeId, StringComparison.InvariantCultureIgnoreCase))).Name);
                            // With no SourceId but a SourceObject, the source is new. The creator
                            // fields and tenant are copied from the report object, AddSource
                            // returns the new id, and the chained assignment stores that id on
                            // both the report object and its SourceObject.
                            if (string.IsNullOrEmpty(reportObject.SourceId) && reportObject.SourceObject != null)
                            {
                                reportObject.SourceObject.CreatedBy = reportObject.CreatedBy;
                                reportObject.SourceObject.CreatedOn = reportObject.CreatedOn;
                                reportObject.SourceObject.TenantId = reportObject.TenantId;
                                reportObject.SourceObject.Id = reportObject.SourceId = dataSource.AddSource(reportObject.SourceObject);
                            }
                            else if (!string.IsNullOrEmpty(reportObject.SourceId) && reportObject.SourceObject != null)
                            {
                                // With a SourceId and a SourceObject, the existing source is
                                // updated, taking its updater fields and tenant from the report
                                // object. An item with a SourceId but no SourceObject leaves its
                                // source untouched.
                                reportObject.SourceObject.UpdatedBy = reportObject.UpdatedBy;
                                reportObject.SourceObject.UpdatedOn = reportObject.UpdatedOn;
                                reportObject.SourceObject.TenantId = reportObject.TenantId;
                                dataSource.UpdateSource(reportObject.SourceObject);
                            }
                        }
                        // The DAL's id is written back onto the caller's object and also
                        // collected, so the returned ids follow the input order.
                        reportObject.ReportObjectId = dal.AddReportObject(reportObject);
                        reportObjectIds.Add(reportObject.ReportObjectId);
                    }
                    // Complete is reached only when every item has succeeded. A failure on any
                    // item disposes the scope uncompleted, which rolls back the work enlisted in
                    // it.
                    scope.Complete();
                }
                return reportObjectIds;
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while Adding report object", ex.Message), ex);
            }
        }

        /// <summary>
        /// To delete report object
        /// </summary>
        /// <param name="reportObjectId">report object id</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>report object deleted count</returns>
        public int DeleteReportObject(string reportObjectId, string tenantId)
        {
            // Both ids are guarded before the Delete privilege is checked.
            Guard.NullOrEmpty("reportObjectId", reportObjectId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Check for Delete Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.DeleteReport))
                throw new UnauthorizedAccessException("Permission to delete report is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                TransactionOptions option = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    int i = 0;
                    // Columns are disassociated from the object first, and the object is deleted
                    // only if that call returns true. If it returns false, nothing is deleted and
                    // 0 is returned, yet the scope still completes and commits whatever the
                    // disassociation did.
                    if (dal.DisAssociateColumnsFromReportObject(tenantId, reportObjectId))
                        i = dal.DeleteReportObject(reportObjectId, tenantId);
                    scope.Complete();
                    return i;
                }
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while deleting the reportobject {1}", ex.Message, reportObjectId));
            }
        }

        /// <summary>
        /// To reset the report object status
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="reportObjectId">report object id</param>
        /// <param name="futureState">future state</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>report object count</returns>
        public int ResetReportObjectStatus(string reportId, string reportObjectId, int futureState, string tenantId)
        {
            // Only reportObjectId and tenantId are guarded. reportId and futureState go to the DAL
            // as given, and the Edit privilege controls this call.
            Guard.NullOrEmpty("reportObjectId", reportObjectId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Check for Edit Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.EditReport))
                throw new UnauthorizedAccessException("Permission to edit report is denied");
            try
            {
                // This is a single DAL call with no transaction, and the returned count is the
                // DAL's.
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.ResetReportObjectStatus(reportId, reportObjectId, futureState, tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while disabling the reportobject {1}", ex.Message, reportObjectId));
            }
        }

        /// <summary>
        /// To get report objects
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>report objects</returns>
        public Dictionary<string, ReportObject> GetReportObjects(string reportId, string tenantId)
        {
            // This is the same DAL call that GetAllReports and GetReport make for each report,
            // exposed here with its own guards and View privilege check.
            Guard.NullOrEmpty("reportId", reportId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            // Check for View Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view report is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.GetReportObjects(reportId, tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while fetching the reportobjects for {1}", ex.Message, reportId));
            }
        }

        /// <summary>
        /// To get report objects
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>report object</returns>
        public Dictionary<string, ReportObject> GetReportObjects(string tenantId)
        {
            // Returns all of the tenant's report objects through the one-argument DAL call, with
            // no report id filter.
            Guard.NullOrEmpty("tenantId", tenantId, false);

            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            //Check for View Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view report is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.GetReportObjects(tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while deleting the reportobjects for {1}", ex.Message, tenantId));
            }
        }

        /// <summary>
        /// To update the report objects
        /// </summary>
        /// <param name="reportObjects">report objects</param>
        /// <returns>count of report objects updated</returns>
        public int UpdateReportObjects(Dictionary<string, ReportObject> reportObjects)
        {
            // Only the dictionary is guarded here; an empty dictionary goes through and returns 0.
            Guard.Null("reportObjects", reportObjects, false);
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            //Check for Edit Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.EditReport))
                throw new UnauthorizedAccessException("Permission to edit or update report is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                // The stored source ids for all keys are fetched in one call, before the
                // transaction opens. The dictionary keys serve as report object ids for this
                // lookup.
                Dictionary<string, string> objectSources = dal.GetReportObjectSourceIds(reportObjects.Keys.ToList());
                TransactionOptions option = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
                {
                    // Counts the objects passed to UpdateReportObject rather than the rows the DAL
                    // reports, so three entries give 3.
                    int i = 0;
                    foreach (KeyValuePair<string, ReportObject> reportObject in reportObjects)
                    {
                        // Columns are disassociated only when a stored source id exists, is not
                        // empty, and differs, ignoring case, from the incoming SourceId. For
                        // example, stored "S1" with incoming "s1" keeps the columns, while stored
                        // "S1" with incoming "S2" disassociates them first. A missing or empty
                        // stored id counts as no change.
                        if (objectSources != null && objectSources.Count > 0 && objectSources.ContainsKey(reportObject.Key) && !string.IsNullOrEmpty(objectSources[reportObject.Key]) && !objectSources[reportObject.Key].Equals(reportObject.Value.SourceId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            bool dissacociated = dal.DisAssociateColumnsFromReportObject(reportObject.Value.TenantId, reportObject.Value.ReportObjectId);
                            // A failed disassociation throws a ReportBuilderException inside the
                            // scope. The catch below does not handle it, so the scope rolls back
                            // every update made earlier in the loop.
                            if (!dissacociated)
                                throw new ReportBuilderException("Failed To DisAssociate ReportObject and Source Columns");
                        }
                        dal.UpdateReportObject(reportObject.Value);
                        ++i;
                    }
                    scope.Complete();
                    return i;
                }
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while updating the reportobjects", ex.Message));
            }
        }

        /// <summary>
        /// To update the report object ordinals
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="tenantId">tenant id</param>
        /// <param name="reportObjectPositions">report objects</param>
        /// <returns>count of report objects updated</returns>
        public int UpdateReportObjectOrdinals(string reportId, string tenantId, Dictionary<string, int> reportObjectPositions)
        {
            // Each key in reportObjectPositions maps to an int position, and the whole map goes to
            // the DAL; this method adds no ordering rules of its own.
            Guard.NullOrEmpty("reportId", reportId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmtpyDictionary("reportObjectPositions", reportObjectPositions, false);
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            //Check for Edit Privilege
            if (!acSrv.CheckPrivilege(ReportPrivileges.EditReport))
                throw new UnauthorizedAccessException("Permission to edit or update report is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                return dal.UpdateReportObjectOrdinals(reportId, tenantId, reportObjectPositions);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while updating the report object ordinals", ex.Message), ex);
            }
        }

        /// <summary>
        /// To find the report by Name or Description
        /// </summary>
        /// <param name="reportName">The Report Name</param>
        /// <param name="tenantId">The Tenant Id</param>
        /// <returns>List of reports</returns>
        public Dictionary<string, Report> FindReports(string reportName, string tenantId)
        {
            // An empty search name or tenant returns null before the privilege check, so callers
            // get null rather than an exception in that case.
            if (string.IsNullOrEmpty(reportName) || string.IsNullOrEmpty(tenantId))
                return null;
            IAccessControlService acSrv = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            if (!acSrv.CheckPrivilege(ReportPrivileges.ViewReport))
                throw new UnauthorizedAccessException("Permission to view reports is denied");
            try
            {
                IReportDAL dal = (IReportDAL)DALImplementationFactory.GetDALImplementation(typeof(IReportDAL));
                // Matching is left to the DAL; this method only guards its input and checks the
                // View privilege.
                return dal.FindReports(reportName, tenantId);
            }
            catch (DbException ex)
            {
                throw new ReportBuilderException(string.Format("{0} Exception Occured while Finding the Reports by name or description", ex.Message), ex);
            }
        }
    }
}
