/*
 * Manages data server records through a data-access object resolved in each method, with no
 * caching. Add and update check the required fields and then prove the connection string by
 * opening a real SQL Server connection; only after that do they check the name against other
 * servers and stamp audit fields. Delete is refused while the server is still referred to in
 * mapping details. Database failures are rethrown as PartitionManagementException, while
 * validation, duplicate and reference errors pass through unchanged.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.PartitionManagement.DAL;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.PartitionManagement.ServiceContracts;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.ServiceModel.Activation;

namespace NorbeVex.PartitionManagement.Services
{
    /// <summary>
    /// Represents DataServerService class
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataServerService : IDataServerService
    {
        #region Public Methods

        /// <summary>
        /// Adds the data server.
        /// </summary>
        /// <param name="dataServer">DataServer</param>
        /// <returns>Returns id</returns>
        public Guid AddDataServer(DataServer dataServer)
        {
            Guard.Null("DataServer", dataServer);

            // Both validations run outside the try block, so their exceptions reach the caller
            // unwrapped; the field check comes first, so an empty connection string is reported as
            // such before any connection attempt.
            ValidateDataServer(dataServer);

            ValidateConnectionString(dataServer.ConnectionString);

            try
            {
                IDataServerDAL dataServerDAL =
                    DALImplementationFactory.Resolve<IDataServerDAL>();
                // True means the name is free; false ends in DuplicateDataServerNameException. The
                // caller's Id is passed here before it is overwritten below.
                if (dataServerDAL.CheckDataServerNameEntered(dataServer.Name, dataServer.Id))
                {
                    // Any Id the caller supplied is replaced with a new GUID, and Status always
                    // starts as true.
                    dataServer.Id = Guid.NewGuid();
                    dataServer.CreatedBy = Guid.Parse(UserIdentity.UserId);
                    dataServer.Status = true;

                    return dataServerDAL.AddDataServer(dataServer);
                }
                else
                {
                    throw new DuplicateDataServerNameException(
                        string.Format("{0} name is already entered.Please choose a another name.",
                       dataServer.Name));
                }
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While adding data server details.", ex);
            }
        }

        /// <summary>
        /// Validates the data server.
        /// </summary>
        /// <param name="dataServer">DataServer</param>
        private static void ValidateDataServer(DataServer dataServer)
        {
            // The name needs a non-whitespace character and at most 100 characters, so 100 passes
            // and 101 fails; server address, database name and connection string must each be
            // non-blank.
            if (string.IsNullOrWhiteSpace(dataServer.Name))
            {
                throw new ArgumentException("Name is empty.Please enter a Name.");
            }

            if (dataServer.Name.Length > 100)
            {
                throw new ArgumentException("The given name size is too long.Please choose a small name.");
            }

            if (string.IsNullOrWhiteSpace(dataServer.ServerAddress))
            {
                throw new ArgumentException("ServerAddress is empty.Please enter a ServerAddress.");
            }

            if (string.IsNullOrWhiteSpace(dataServer.DataBaseName))
            {
                throw new ArgumentException("DataBase name is empty.Please enter a DataBaseName.");
            }

            if (string.IsNullOrWhiteSpace(dataServer.ConnectionString))
            {
                throw new ArgumentException("ConnectionString name is empty.Please enter a ConnectionString.");
            }
        }

        /// <summary>
        /// Gets all data server.
        /// </summary>
        /// <returns>Returns records</returns>
        public Dictionary<Guid, DataServer> GetAllDataServer()
        {
            try
            {
                IDataServerDAL dataServerDAL
                      = DALImplementationFactory.Resolve<IDataServerDAL>();
                return dataServerDAL.GetAllDataServer();
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException("Error,While retrieving data server records from database", dbException);
            }
        }

        /// <summary>
        /// Gets the data server by id.
        /// </summary>
        /// <param name="dataServerId">dataServerId</param>
        /// <returns>Returns DataServer</returns>
        public DataServer GetDataServerById(Guid dataServerId)
        {
            Guard.NullGuid("DataServerID", dataServerId);
            try
            {
                IDataServerDAL dataServerDAL =
                    DALImplementationFactory.Resolve<IDataServerDAL>();

                // Servers are always read from the DAL; no cache is involved, unlike data
                // partitions.
                return dataServerDAL.GetDataServerById(dataServerId);
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException("Error,While retrieving data server record from database", dbException);
            }
        }

        /// <summary>
        /// Updates the data server.
        /// </summary>
        /// <param name="dataServer">DataServer</param>
        public void UpdateDataServer(DataServer dataServer)
        {
            Guard.Null("DataServer", dataServer);
            Guard.NullGuid("DataServerID", dataServer.Id);

            ValidateDataServer(dataServer);

            // A live connection is opened on every update as well, so an update fails while the
            // server is unreachable, even if only the name changed.
            ValidateConnectionString(dataServer.ConnectionString);

            try
            {
                IDataServerDAL dataServerDAL =
                    DALImplementationFactory.Resolve<IDataServerDAL>();
                // Passing the server's own Id lets the check accept the name the record already
                // has.
                if (dataServerDAL.CheckDataServerNameEntered(dataServer.Name, dataServer.Id))
                {
                    dataServer.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                    dataServer.Status = true;

                    dataServerDAL.UpdateDataServer(dataServer);
                }
                else
                {
                    throw new DuplicateDataServerNameException(
                        string.Format("{0} name is already entered.Please choose a another name",
                        dataServer.Name));
                }
            }
            catch (DbException dbException)
            {
                throw new PartitionManagementException("Error while updating data server details.", dbException);
            }
        }

        /// <summary>
        /// Deletes the data server.
        /// </summary>
        /// <param name="dataServerId">DataServerId</param>
        public void DeleteDataServer(Guid dataServerId)
        {
            Guard.NullGuid("DataServerID", dataServerId);
            try
            {
                IDataServerDAL dataServerDAL =
                    DALImplementationFactory.Resolve<IDataServerDAL>();

                // True here means the server is not referenced and may be deleted; false throws
                // IsDataServerReferredException and nothing is removed.
                if (dataServerDAL.CheckDataServerReferred(dataServerId))
                {
                    dataServerDAL.DeleteDataServer(dataServerId);
                }
                else
                {
                    throw new IsDataServerReferredException(
                        "Sorry,Can't delete the data server.Because it is referred in mapping details");
                }
            }
            catch (DbException ex)
            {
                throw new PartitionManagementException(
                    "Error,While deleting data server records.", ex);
            }
        }

        /// <summary>
        /// Validates the connection string.
        /// </summary>
        /// <param name="connectionString">ConnectionString</param>
        /// <exception cref="PartitionManagement.Model.InvalidConnectionStringException">ConnectionString is invalid</exception>
        private static void ValidateConnectionString(string connectionString)
        {
            try
            {
                // Building the SqlConnection parses the string and throws ArgumentException on a
                // bad keyword or value; Open then contacts the server and throws SqlException, a
                // DbException, if it cannot connect or log in. The using block closes the
                // connection at once, since it serves only as a test.
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }
            }
            catch (ArgumentException ex)
            {
                // Both failure kinds become InvalidConnectionStringException carrying only the
                // original message; any other exception type passes through unchanged.
                throw new InvalidConnectionStringException(ex.Message);
            }
            catch (DbException dbException)
            {
                throw new InvalidConnectionStringException(dbException.Message);
            }
        }
        #endregion
    }
}
