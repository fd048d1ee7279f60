/*
 * Stores and reads data server records, keeping each server's ConnectionString encrypted in the
 * store and plain in memory. Writes pass through EncryptDataServer and reads through
 * DecryptDataServer. Both helpers build a new DataServer copy and use the server's Id, as text, as
 * the salt. Each method opens and disposes its own model context. Reads and the delete lookup see
 * only rows whose Status is true, while the name check counts all rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.PartitionManagement.Model;
using NorbeVex.Library;
using NorbeVex.PartitionManagement.DAL;
using NorbeVex.Library.Encryption;

namespace NorbeVex.PartitionManagement.SqlDAL
{
    /// <summary>
    /// Callers hand in and receive plain connection strings, and only the copies built by the
    /// private helpers reach the context.
    /// </summary>
    class DataServerDAL : IDataServerDAL
    {
        public Guid AddDataServer(DataServer dataServer)
        {
            // Id must be set before this call because it becomes the salt. Only the copy is added,
            // so CreatedOn is set on the copy, and the caller's instance keeps its plaintext
            // string and its own CreatedOn.
            DataServer encriptedDataServer = EncryptDataServer(dataServer);
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                encriptedDataServer.CreatedOn = System.DateTime.Now;
                context.DataServers.AddObject(encriptedDataServer);
                context.SaveChanges();
                // Read from the caller's object, which carries the same Id the copy was built
                // with.
                return dataServer.Id;
            }
        }

        public Dictionary<Guid, DataServer> GetAllDataServer()
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                var dataServerQuery = context.DataServers.Where(c => c.Status == true);
                // Count() runs one query and the foreach runs it again. Each row is decrypted into
                // a new object before being keyed by Id.
                if (dataServerQuery != null && dataServerQuery.Count() > 0)
                {
                    var dataServerDataList = new List<DataServer>();
                    foreach (var dataServer in dataServerQuery)
                    {
                        dataServerDataList.Add(DecryptDataServer(dataServer));
                    }

                    return dataServerDataList.ToDictionary(c => c.Id, c => c);
                }
                else
                {
                    // Reached only when no active row exists, so this yields an empty dictionary.
                    return dataServerQuery.ToDictionary(c => c.Id, c => c);
                }
            }
        }

        public DataServer GetDataServerById(System.Guid dataServerId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                DataServer dataServer = context.DataServers.Where(c => c.Status == true && c.Id == dataServerId).FirstOrDefault();
                // A missing or inactive server gives null, which DecryptDataServer returns
                // unchanged.
                return DecryptDataServer(dataServer);
            }
        }

        public void UpdateDataServer(DataServer dataServer)
        {
            // The ConnectionString passed in is encrypted here, so it must be plaintext, such as
            // one returned by the read methods.
            DataServer encriptedDataServer = EncryptDataServer(dataServer);
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                encriptedDataServer.UpdatedOn = System.DateTime.Now;
                context.DataServers.Attach(encriptedDataServer);
                // Forcing Modified writes every mapped column from the copy, including CreatedOn
                // and CreatedBy as the caller supplied them.
                context.ObjectStateManager.ChangeObjectState(encriptedDataServer, System.Data.Entity.EntityState.Modified);
                context.SaveChanges();
            }
        }

        public void DeleteDataServer(System.Guid dataServerId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Only an active row is found, so an unknown or inactive Id does nothing.
                // Otherwise the row is removed outright rather than having its Status cleared.
                DataServer dataServer = context.DataServers.Where(c => c.Status == true && c.Id == dataServerId).FirstOrDefault();
                if (dataServer != null)
                {
                    context.DataServers.Attach(dataServer);
                    context.DeleteObject(dataServer);
                    context.SaveChanges();
                }
            }
        }

        public bool CheckDataServerNameEntered(string name, System.Guid dataServerId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                int count = 0;
                // Guid.Empty marks a new server and counts every row with the name. Otherwise the
                // server's own row is excluded, so keeping an unchanged name passes. Returns true
                // when the name is free.
                if (dataServerId == Guid.Empty)
                {
                    count = context.DataServers.Where(c => c.Name == name).Count();
                }
                else
                {
                    count = context.DataServers.Where(c => c.Name == name && c.Id != dataServerId).Count();
                }
                return count == 0;
            }
        }

        public bool CheckDataServerReferred(System.Guid dataServerId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // True means no active partition mapping points at the server.
                return (context.DataPartitionMappings.Where(c => c.Status == true && c.DataServerId == dataServerId).Count() == 0);
            }
        }

        /// <summary>
        /// Method to Encrypt the DataServer entity
        /// </summary>
        private static DataServer EncryptDataServer(DataServer dataServerEntity)
        {
            if (dataServerEntity == null)
            {
                return dataServerEntity;
            }
            // The service is resolved from the service locator on each call. Every field is copied
            // unchanged except ConnectionString.
            IPasswordEncrptionService encryptService = ServiceLocator.Resolve<IPasswordEncrptionService>();
            // DecryptDataServer must use the same Id text to recover the string.
            string saltKey = dataServerEntity.Id.ToString();
            var encriptedDataServer = new DataServer
            {
                Id = dataServerEntity.Id,
                Name = dataServerEntity.Name,
                DataBaseName = dataServerEntity.DataBaseName,
                ServerAddress = dataServerEntity.ServerAddress,
                Status = dataServerEntity.Status,
                CreatedBy = dataServerEntity.CreatedBy,
                CreatedOn = dataServerEntity.CreatedOn,
                UpdatedBy = dataServerEntity.UpdatedBy,
                UpdatedOn = dataServerEntity.UpdatedOn,
                ConnectionString = encryptService.EncryptPassword(saltKey, dataServerEntity.ConnectionString)
            };
            return encriptedDataServer;
        }

        /// <summary>
        /// Method to Decrypt the DataServer entity
        /// </summary>
        private static DataServer DecryptDataServer(DataServer dataServerEntity)
        {
            if (dataServerEntity == null)
            {
                return dataServerEntity;
            }
            IPasswordEncrptionService encryptService = ServiceLocator.Resolve<IPasswordEncrptionService>();
            // Matches the salt used when encrypting as long as the stored Id is the one the record
            // was encrypted under.
            string saltKey = dataServerEntity.Id.ToString();
            var decryptedDataServer = new DataServer
            {
                Id = dataServerEntity.Id,
                Name = dataServerEntity.Name,
                DataBaseName = dataServerEntity.DataBaseName,
                ServerAddress = dataServerEntity.ServerAddress,
                Status = dataServerEntity.Status,
                CreatedBy = dataServerEntity.CreatedBy,
                CreatedOn = dataServerEntity.CreatedOn,
                UpdatedBy = dataServerEntity.UpdatedBy,
                UpdatedOn = dataServerEntity.UpdatedOn,
                ConnectionString = encryptService.DecryptPassword(saltKey, dataServerEntity.ConnectionString)

            };
            return decryptedDataServer;
        }
    }
}
