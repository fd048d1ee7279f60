/*
 * Exposes add, list, fetch, update and delete operations for data modules as a service, passing
 * each request to an IDataModuleDAL resolved from DALImplementationFactory. Add and update share
 * one flow: guard the input, run ValidateDataModule, then ask the DAL whether the name and the
 * code are free before writing, setting the audit user from UserIdentity and forcing Status to
 * true. Delete first asks the DAL whether the module may be removed. Each DAL call sits in a try
 * block that rewraps DbException as PartitionManagementException, while validation and duplicate
 * exceptions reach the caller unwrapped.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.ServiceModel.Activation;
using System.Text.RegularExpressions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.PartitionManagement.DAL;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceContracts;

namespace NorbeVex.PartitionManagement.Services
{
    /// <summary>
    /// This class implements the business methods of IDataModuleService interface
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataModuleService : IDataModuleService
    {
        #region IDataModuleService Members

        /// <summary>
        /// This method adds new data module.
        /// </summary>
        /// <example>
        /// <code>
        /// PartitionManagementServiceClient partitionManagementServiceClient = new PartitionManagementServiceClient();
        /// NorbeVex.PartitionManagement.Model.DataModule dataModuleDetails = new NorbeVex.PartitionManagement.Model.DataModule();
        /// dataModuleDetails.DataModuleName ="Test data module";
        /// dataModuleDetails.DataModuleCode ="TestCode";
        /// dataModuleDetails.Description = "Test Description";      
        /// Guid dataModuleId = partitionManagementServiceClient.AddDataModule(dataModuleDetails);
        /// </code>
        /// </example>      
        /// <param name="dataModule">Data module model</param>
        /// <returns>Returns the data module ID.</returns>
        public Guid AddDataModule(DataModule dataModule)
        {
            // This guard comes before ValidateDataModule, which reads the model's properties
            // directly.
            NorbeVex.Library.Guard.Null("DataModule", dataModule, false);
            ValidateDataModule(dataModule);

            try
            {
                IDataModuleDAL acDAL = DALImplementationFactory.Resolve<IDataModuleDAL>();

                // The DAL checks return true when the value is free; the Id is passed so the check
                // can leave out the row being edited, matching how update calls them.
                if (acDAL.CheckDataModuleNameEntered(dataModule.DataModuleName, dataModule.Id))
                {
                    if (acDAL.CheckDataModuleCodeEntered(dataModule.DataModuleCode, dataModule.Id))
                    {
                        // The key is produced here rather than taken from the caller, so any Id on
                        // the incoming model is replaced once both uniqueness checks pass.
                        dataModule.Id = Guid.NewGuid();

                        // Guid.Parse throws FormatException if the identity string is not a GUID,
                        // and the catch below does not wrap it because it only handles
                        // DbException.
                        dataModule.CreatedBy = Guid.Parse(UserIdentity.UserId);
                        dataModule.Status = true;
                        // The returned Guid comes from the DAL write, not from the local
                        // assignment above.
                        return acDAL.AddDataModule(dataModule);
                    }
                    else
                    {
                        throw new DuplicateDataModuleCodeException(string.Format("{0} code is already entered.Please choose a another name", dataModule.DataModuleCode));
                    }
                }
                else
                {
                    throw new DuplicateDataModuleNameException(string.Format("{0} name is already entered.Please choose a another name", dataModule.DataModuleName));
                }
            }
            catch (DbException dbEx)
            {
                // Only database failures are rewrapped; the duplicate exceptions thrown inside
                // this try are not DbException and pass through unchanged.
                throw new PartitionManagementException("Error,While adding data module details.", dbEx);
            }
        }

        /// <summary>
        /// Rules shared by add and update, checked in order so the first failing rule decides the
        /// message: name present and at most 100 characters, code present, code pattern, code at
        /// most 100 characters, description present.
        /// </summary>
        private static void ValidateDataModule(DataModule dataModule)
        {
            if (string.IsNullOrWhiteSpace(dataModule.DataModuleName))
                throw new ArgumentException("DataModule name is empty.Please enter a DataModuleName.");

            // The limit is inclusive: a 100-character name passes, and a 101-character name
            // throws.
            if (dataModule.DataModuleName.Length > 100)
                throw new ArgumentException(string.Format("The given {0} name size is too long.Please choose a small name.", dataModule.DataModuleName));

            if (string.IsNullOrWhiteSpace(dataModule.DataModuleCode))
                throw new ArgumentException("DataModuleCode name is empty.Please enter a DataModuleCode.");

            // The pattern accepts Unicode letters, digits, apostrophe and underscore, with at
            // least one character and no spaces: "Test_Code1" passes, while "Test Code" and
            // "Test-Code" throw.
            if (!Regex.IsMatch(dataModule.DataModuleCode, @"^[\p{L}\d'_]+$"))
                throw new ArgumentException(string.Format("The given {0} code is in wrong format. Please change it (It contains only alphanumeric and _ character without space. ex:WorkflowConnectionString).", dataModule.DataModuleCode));

            // Because the pattern test runs first, an over-long code with a bad character reports
            // the format error rather than the length error.
            if (dataModule.DataModuleCode.Length > 100)
                throw new ArgumentException(string.Format("The given {0} code size is too long.Please choose a small name.", dataModule.DataModuleCode));

            if (string.IsNullOrWhiteSpace(dataModule.Description))
                throw new ArgumentException("Description is empty.Please enter a Description.");
        }

        /// <summary>
        /// This method returns all data module.
        /// </summary>
        /// <example>
        /// <code>
        /// PartitionManagementServiceClient partitionManagementServiceClient = new PartitionManagementServiceClient();
        /// Dictionary<Guid, NorbeVex.PartitionManagement.Model.DataModule> dataModuleCollection = partitionManagementServiceClient.GetAllDataModule();
        /// </code>
        /// </example>                
        /// <returns>Returns all existing data modules.</returns>
        public Dictionary<Guid, DataModule> GetAllDataModule()
        {
            try
            {
                IDataModuleDAL acDAL = DALImplementationFactory.Resolve<IDataModuleDAL>();
                // The dictionary's contents, including any filtering by status, are decided by the
                // DAL.
                return acDAL.GetAllDataModule();
            }
            catch (DbException dbEx)
            {
                throw new PartitionManagementException("Error,While retrieving data module records from database", dbEx);
            }
        }

        /// <summary>
        /// This method returns data module by ID.
        /// </summary>
        /// <example>
        /// <code>
        /// PartitionManagementServiceClient partitionManagementServiceClient = new PartitionManagementServiceClient();
        /// NorbeVex.PartitionManagement.Model.DataModule dataModuleDetails = partitionManagementServiceClient.GetDataModuleById(new Guid("c0b74c2e-90a3-40f2-9cb2-893eab274049"));
        /// </code>
        /// </example>              
        /// <param name="dataModuleId">Data module Id</param>
        /// <returns>Returns the data module details.</returns>
        public DataModule GetDataModuleById(Guid dataModuleId)
        {
            NorbeVex.Library.Guard.NullGuid("DataModuleID", dataModuleId, false);

            try
            {
                IDataModuleDAL acDAL = DALImplementationFactory.Resolve<IDataModuleDAL>();

                // Whatever the DAL returns for an unknown Id is returned unchanged; nothing here
                // checks it.
                return acDAL.GetDataModuleById(dataModuleId);
            }
            catch (DbException dbEx)
            {
                throw new PartitionManagementException("Error,While retrieving data module record from database", dbEx);
            }
        }

        /// <summary>
        /// This method updates data module details.
        /// </summary>
        /// <example>
        /// <code>
        /// PartitionManagementServiceClient partitionManagementServiceClient = new PartitionManagementServiceClient();
        /// NorbeVex.PartitionManagement.Model.DataModule dataModuleDetails = new NorbeVex.PartitionManagement.Model.DataModule();
        /// dataModuleDetails.Id= new Guid("ffa068de-096d-46cd-8ec1-b2d4f9b34e8c")
        /// dataModuleDetails.DataModuleName = "Test data module";
        /// dataModuleDetails.DataModuleCode = "TestCode";
        /// dataModuleDetails.Description = "Test Description";      
        /// partitionManagementServiceClient.UpdateDataModule(dataModuleDetails);
        /// </code>
        /// </example>       
        /// <param name="dataModule">Data module model</param>
        public void UpdateDataModule(DataModule dataModule)
        {
            NorbeVex.Library.Guard.Null("DataModule", dataModule, false);
            // Unlike add, an update needs an existing Id, which is used both to exclude the row
            // from the uniqueness checks and to locate the row.
            NorbeVex.Library.Guard.NullGuid("DataModuleID", dataModule.Id, false);

            ValidateDataModule(dataModule);

            try
            {
                IDataModuleDAL acDAL = DALImplementationFactory.Resolve<IDataModuleDAL>();

                if (acDAL.CheckDataModuleNameEntered(dataModule.DataModuleName, dataModule.Id))
                {
                    if (acDAL.CheckDataModuleCodeEntered(dataModule.DataModuleCode, dataModule.Id))
                    {
                        // Only UpdatedBy is set here; CreatedBy and the other fields carry
                        // whatever the caller sent.
                        dataModule.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                        // Status is forced to true on every update, so updating a module also
                        // leaves it active.
                        dataModule.Status = true;
                        acDAL.UpdateDataModule(dataModule);
                    }
                    else
                    {
                        throw new DuplicateDataModuleCodeException(string.Format("{0} code is already entered.Please choose a another name", dataModule.DataModuleCode));
                    }
                }
                else
                {
                    // A duplicate name on update raises DuplicateDataPartitionNameException, a
                    // different type from the one add raises for the same condition, so callers
                    // catching by type must handle both.
                    throw new DuplicateDataPartitionNameException(string.Format("{0} name is already entered.Please choose a another name", dataModule.DataModuleName));
                }
            }
            catch (DbException dbEx)
            {
                throw new PartitionManagementException("Error,While updating data module details", dbEx);
            }
        }

        /// <summary>
        /// This method deletes existing the data module.
        /// </summary>
        /// <example>
        /// <code>
        /// PartitionManagementServiceClient partitionManagementServiceClient = new PartitionManagementServiceClient();       
        /// partitionManagementServiceClient.DeleteDataModule(new Guid("ffa068de-096d-46cd-8ec1-b2d4f9b34e8c"));
        /// </code>
        /// </example>               
        /// <param name="dataModuleId">Data module Id</param>
        public void DeleteDataModule(Guid dataModuleId)
        {
            NorbeVex.Library.Guard.NullGuid("DataModuleID", dataModuleId, false);

            try
            {
                IDataModuleDAL acDAL = DALImplementationFactory.Resolve<IDataModuleDAL>();

                // Deletion goes ahead only when this DAL check returns true; a false result stops
                // it with IsDataModuleReferredException, which is not a DbException and so reaches
                // the caller unwrapped.
                if (acDAL.CheckDataModuleReferred(dataModuleId))
                    acDAL.DeleteDataModule(dataModuleId);
                else
                    throw new IsDataModuleReferredException("Sorry,Can't delete the data module.Because it is referred in mapping details");

            }
            catch (DbException dbEx)
            {
                throw new PartitionManagementException("Error,While deleting data module records.", dbEx);
            }
        }

        #endregion
    }
}
