using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.PartitionManagement.DAL;
using NorbeVex.PartitionManagement.Model;
using System.Data.SqlClient;
using NorbeVex.Library.Encryption;
using NorbeVex.Library;

namespace NorbeVex.PartitionManagement.SqlDAL
{
    /// <summary>
    /// Each method opens its own short-lived context, so no entity returned by one call is tracked
    /// by the next; update and delete calls must attach the entity they are given.
    /// </summary>
    class DataPartitionDAL : IDataPartitionDAL
    {
        #region IDataPartitionDAL Members

        /// <summary>
        /// This method is used to add Data Partition details in database
        /// </summary>
        /// <param name="dataPartition">stores information of datapartition</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();    
        /// NorbeVex.PartitionManagement.Model.DataPartition dataPartition=new NorbeVex.PartitionManagement.Model.DataPartition();     
        /// dataPartition.DataPartitionName ="DataPartition3";      
        /// dataPartition.Description="Data Partition pool 3";   
        /// Guid dataPartitionId=dataPartitionDAL.AddDataPartition(dataPartition);    
        /// </code>
        /// </example>
        /// <returns>returns datapartition id for mapping with another detail</returns>
        public Guid AddDataPartition(DataPartition dataPartition)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                dataPartition.CreatedOn = DateTime.Now;
                context.DataPartitions.AddObject(dataPartition);
                context.SaveChanges();

                return dataPartition.Id;
            }
        }

        /// <summary>
        /// This method is used to get all Data Partitions which details are added in database
        /// </summary>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();
        /// Dictionary<Guid, DataPartition> dataPartitionCollection =dataPartitionDAL.GetAllDataPartition();
        /// </code>
        /// </example>
        /// <returns>returns collection of datapartition</returns>
        public Dictionary<Guid, DataPartition> GetAllDataPartition()
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Only active partitions are returned, keyed by Id; an empty table gives an empty
                // dictionary, not null.
                Dictionary<Guid, DataPartition> dictDataPartionCollection = context.DataPartitions.Where(c => c.Status == true).ToDictionary(c => c.Id, c => c);

                if (dictDataPartionCollection != null && dictDataPartionCollection.Count > 0)
                {
                    foreach (DataPartition dataPartition in dictDataPartionCollection.Values)
                    {
                        // Mappings are loaded with a separate query per partition, so N active
                        // partitions cost N mapping queries plus one server query per mapping.
                        dataPartition.DataPartitionMappings = context.DataPartitionMappings.Include("DataServer")
                                                  .Include("DataModule").Where(c => c.Status == true && c.DataPartitionId == dataPartition.Id).ToList();

                        if (dataPartition.DataPartitionMappings != null && dataPartition.DataPartitionMappings.Count > 0)
                        {
                            foreach (var item in dataPartition.DataPartitionMappings)
                            {
                                // The included server is replaced by a new object whose connection
                                // string has been decrypted; if the server is inactive or missing,
                                // the mapping ends up with a null DataServer.
                                item.DataServer = DecryptDataServer(context.DataServers.Where(c => c.Status == true)
                                                                    .FirstOrDefault(c => c.Id == item.DataServerId));
                            }
                        }
                    }
                }

                return dictDataPartionCollection;
            }
        }
        /// <summary>
        /// This method is used to get Data Partition details in database by id
        /// </summary>
        /// <param name="dataPartitionID">stores information of Data Partition id</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.Model.DataPartition dataPartion = new NorbeVex.PartitionManagement.Model.DataPartition();   
        /// dataPartion = dataPartitionBl.GetDataPartitionByID(new Guid("68C85D06-785F-46C7-989B-B52576C34C3B"));
        /// </code>
        /// </example>
        /// <returns>returns datapartition</returns>
        public DataPartition GetDataPartitionById ( Guid dataPartitionID )
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {

                // Inactive partitions are treated as absent, and the method returns null for them
                // as for an unknown id.
                DataPartition dBDataPartition = context.DataPartitions.Where(c => c.Status == true &&  c.Id == dataPartitionID).FirstOrDefault();

                if (dBDataPartition != null)
                {
                    dBDataPartition.DataPartitionMappings = context.DataPartitionMappings.Include("DataServer")
                                                     .Include("DataModule").Where(c => c.Status == true && c.DataPartitionId == dBDataPartition.Id).ToList();
                    if (dBDataPartition.DataPartitionMappings != null && dBDataPartition.DataPartitionMappings.Count > 0)
                    {

                        foreach(var item in dBDataPartition.DataPartitionMappings)
                        {
                            item.DataServer = DecryptDataServer(context.DataServers.Where(c => c.Status == true)
                                                                .FirstOrDefault(c => c.Id == item.DataServerId)); ;
                        }

                    }
                }

                return dBDataPartition;
            }
        }

        /// <summary>
        /// This method is used to update Data Partition details in database
        /// </summary>
        /// <param name="dataPartition">stores information of datapartition</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// NorbeVex.PartitionManagement.Model.DataPartition dataPartition = new NorbeVex.PartitionManagement.Model.DataPartition();
        /// dataPartition.Id = Guid.Parse("13D793D9-A1DA-40B1-BEBA-4C97C3A7AEC8");
        /// dataPartition.DataPartitionName ="DataPartition22";        
        /// dataPartition.Description="Data Partition pool";        
        /// dataPartitionDAL.UpdateDataPartition(dataPartition);
        /// </code>
        /// </example>
        public void UpdateDataPartition(DataPartition dataPartition)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Mappings are cleared before attaching, so the attach touches only the partition
                // row and no mapping graph is written with it.
                dataPartition.DataPartitionMappings = null;
                dataPartition.UpdatedOn = DateTime.Now;
                context.DataPartitions.Attach(dataPartition);
                // Marking the whole entity Modified writes every column, so callers must pass a
                // fully populated partition; any field left unset overwrites the stored value.
                context.ObjectStateManager.ChangeObjectState(dataPartition, System.Data.Entity.EntityState.Modified);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// This method is used to check whether the Data Partition name which is entered by the user already exist
        /// </summary>
        /// <param name="dataPartitionName">stores information of datapartition name</param>
        /// <param name="dataPartitionId">stores information of datapartition id</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// bool bStatus = dataPartitionDAL.CkeckDataPartitionNameEntered("DataPartition1", Guid. Empty);
        /// </code>
        /// </example>
        /// <returns>returns true or false</returns>
        public bool CkeckDataPartitionNameEntered(string dataPartitionName, Guid dataPartitionId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {

                int count = 0;

                // An empty id means a new partition, so every row counts as a clash; otherwise the
                // partition's own row is excluded so it may keep its name.
                if (dataPartitionId == Guid.Empty)
                {
                    // Inactive partitions are counted here too, so a name stays taken after its
                    // partition is deactivated.
                    count = (from c in context.DataPartitions where c.DataPartitionName == dataPartitionName select c).Count();
                }
                else
                {
                    count = (from c in context.DataPartitions where (c.DataPartitionName == dataPartitionName && c.Id != dataPartitionId) select c).Count();
                }

                // True means the name is free to use.
                return count == 0;
            }
        }

        /// <summary>
        /// This method is used to set the Data Partition as Default
        /// </summary>
        /// <param name="dDataPartitionId">stores information of datapartition id</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// dataPartitionDAL.SetDataPartitionAsDefault(new Guid("32D4DEF8-A684-421D-AE55-541F90B814D4"));
        /// </code>
        /// </example>
        public void SetDataPartitionAsDefault(Guid dDataPartitionId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Clears the current default first, so that at most one active partition is marked
                // default once both steps finish.
                DataPartition defaultPartition = (from c in context.DataPartitions where (c.Status == true && c.Id != dDataPartitionId && c.IsDefault == true) select c).FirstOrDefault();

                if (defaultPartition != null)
                {
                    defaultPartition.IsDefault = false;
                    defaultPartition.UpdatedOn = DateTime.Now;

                    context.DataPartitions.Attach(defaultPartition);
                    context.ObjectStateManager.ChangeObjectState(defaultPartition, System.Data.Entity.EntityState.Modified);
                    // Each change is saved separately and not in one transaction; if the second
                    // save fails, no partition is left as default.
                    context.SaveChanges();


                }

                DataPartition dataPartition = (from c in context.DataPartitions where c.Status == true && c.Id == dDataPartitionId select c).FirstOrDefault();

                // An unknown or inactive id still clears the old default and sets none; a
                // partition that is already default is left unchanged.
                if (dataPartition != null && dataPartition.IsDefault == false)
                {
                    dataPartition.IsDefault = true;
                    dataPartition.UpdatedOn = DateTime.Now;

                    context.DataPartitions.Attach(dataPartition);
                    context.ObjectStateManager.ChangeObjectState(dataPartition, System.Data.Entity.EntityState.Modified);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// This method is to check whether it is the first entry
        /// </summary>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// bool bStatus = dataPartitionDAL.IsFirstEntry();
        /// </code>
        /// </example>
        /// <returns>returns true or false</returns>
        public bool IsFirstEntry()
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // True when no active partition exists, including when only inactive ones remain.
                return (from c in context.DataPartitions where c.Status == true select c).Count() == 0;
            }
        }


        /// <summary>
        /// This method is used to get datapartition id which is set as default
        /// </summary>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// Guid id = dataPartitionDAL.GetDefaultPartitionId();
        /// </code>
        /// </example>
        /// <returns>returns default datapartition id</returns>
        public Guid GetDefaultPartitionId()
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                Guid dPartitionId = Guid.Empty;

                // Returns Guid.Empty when no active partition is marked default.
                dPartitionId = (from c in context.DataPartitions where (c.Status == true && c.IsDefault == true) select c.Id).FirstOrDefault();

                return dPartitionId;
            }
        }
        /// <summary>
        /// This method is to get no.of tenant mapped to data partition 
        /// </summary>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// Dictionary<Guid, List<Guid>> dictPartitionStat = dataPartitionDAL.GetDataPartitionStatistics();
        /// </code>
        /// </example>
        /// <returns>returns list of tenant id</returns>
        public Dictionary<Guid, List<Guid>> GetDataPartitionStatistics()
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                List<Guid> partitionIdList = (from c in context.DataPartitions where c.Status == true select c.Id).ToList();

                Dictionary<Guid, List<Guid>> result = new Dictionary<Guid, List<Guid>>();

                if (partitionIdList != null && partitionIdList.Count > 0)
                {
                    // Raw SQL against TenantDetails, since that table is queried by store query
                    // here and not through the entity set; only tenants with status 1 are listed.
                    string strSQL = "Select Tenant_Code from TenantDetails where Tenant_DataPartitionId=@DataPartitonID and Tenant_Status=1";

                    foreach (Guid partitionId in partitionIdList)
                    {
                        // The id is sent as a string parameter and relies on the database
                        // converting it to match the partition column.
                        SqlParameter[] parameters=new SqlParameter[]{ new SqlParameter("@DataPartitonID",partitionId.ToString())};
                        
                        List<Guid> tenantDatapartitionIds = context.ExecuteStoreQuery<Guid>(strSQL, parameters).ToList();
                        // Every active partition gets an entry, with an empty list when it has no
                        // active tenants.
                        result[partitionId] = tenantDatapartitionIds;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// This method is to get no.of tenant mapped to data partition 
        /// </summary>
        /// <param name="dataPartitionId">stores information of Data Partition id</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();  
        /// Guid id ="88AC095B-74DE-42B7-B53D-0F4E975F94EE";
        /// List<Guid> id = dataPartitionDAL.GetDataPartitionStatisticsByDataPartitionId(id);
        /// </code>
        /// </example>
        /// <returns>returns list of tenant id</returns>
        public List<Guid> GetDataPartitionStatisticsByDataPartitionId(Guid dataPartitionId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // A Guid's string form is never blank, so this branch always runs, Guid.Empty
                // included.
                if (!string.IsNullOrWhiteSpace(dataPartitionId.ToString()))
                {
                    string strSQL = "Select Tenant_Code from TenantDetails where Tenant_DataPartitionId=@DataPartitonID and Tenant_Status=1";

                    return context.ExecuteStoreQuery<Guid>(strSQL, new SqlParameter("@DataPartitonID", dataPartitionId.ToString())).ToList();
                }

                return new List<Guid>();
            }
        }

        /// <summary>
        /// Returns a detached copy with the decrypted connection string, so the tracked entity is
        /// not changed in the context.
        /// </summary>
        private static DataServer DecryptDataServer(DataServer dataServerEntity)
        {
            if (dataServerEntity == null)
                return dataServerEntity;

            IPasswordEncrptionService encryptionService = ServiceLocator.Resolve<IPasswordEncrptionService>();
            // The server's own Id serves as the salt, so an encrypted connection string can only
            // be decrypted for the server it was stored with.
            string fakeSalt = dataServerEntity.Id.ToString();

            return new DataServer()
            {
                Id = dataServerEntity.Id,
                Name = dataServerEntity.Name,
                DataBaseName = dataServerEntity.DataBaseName,
                ServerAddress = dataServerEntity.ServerAddress,
                Status = dataServerEntity.Status,
                CreatedBy = dataServerEntity.CreatedBy,
                UpdatedBy = dataServerEntity.UpdatedBy,
                ConnectionString = encryptionService.DecryptPassword(fakeSalt, dataServerEntity.ConnectionString)
            };


        }

        #endregion

        #region IDataPartitionDAL Members


        /// <summary>
        /// This method is used to add Data Partition mapping details in database
        /// </summary>
        /// <param name="dataPartitionMap">stores information of datapartition mapping</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();    
        /// NorbeVex.PartitionManagement.Model.DataPartitionMapping dataPartitionMapping=new NorbeVex.PartitionManagement.Model.DataPartitionMapping();     
        /// dataPartitionMapping.DataPartitionId =new Guid("F367AB1C-4A7F-4D8E-9C9B-193D88A09DD5");       
        /// dataPartitionMapping.DataModuleId="427624E9-0C23-48D0-B217-1D71F89A816D";    
        /// dataPartitionMapping.DataServerId=new Guid("3ECF9057-BFD7-4827-9C35-4CDFD1894DCF");     
        /// Guid dataPartitionId=dataPartitionDAL.AddDataPartitionMapping(dataPartitionMapping);    
        /// </code>
        /// </example>
        /// <returns>returns datapartition mappping id for mapping with another detail</returns>
        public Guid AddDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                dataPartitionMap.CreatedOn = DateTime.Now;
                context.DataPartitionMappings.AddObject(dataPartitionMap);
                context.SaveChanges();

                return dataPartitionMap.Id;
            }
        }

        /// <summary>
        /// This method is used to update Data Partition mapping details in database
        /// </summary>
        /// <param name="dataPartitionMap">stores information of datapartition mapping</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();     
        /// NorbeVex.PartitionManagement.Model.DataPartitionMapping dataPartitionMapping=new NorbeVex.PartitionManagement.Model.DataPartitionMapping();  
        /// dataPartitionMapping.Id=new Guid("BDFD858B-6E97-49C6-AE2C-6B04DB0EF1EE");
        /// dataPartitionMapping.DataPartitionId =new Guid("F367AB1C-4A7F-4D8E-9C9B-193D88A09DD5");       
        /// dataPartitionMapping.DataModuleId="427624E9-0C23-48D0-B217-1D71F89A816D";    
        /// dataPartitionMapping.DataServerId=new Guid("3ECF9057-BFD7-4827-9C35-4CDFD1894DCF");    
        /// dataPartitionDAL.UpdateDataPartitionMapping(dataPartitionMapping);  
        /// </code>
        /// </example>
        public void UpdateDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                dataPartitionMap.UpdatedOn = DateTime.Now;

                // Navigation properties are cleared so that attaching writes only the mapping row
                // and not any related module or server.
                dataPartitionMap.DataModule = null;
                dataPartitionMap.DataServer = null;
                // Status is always forced to true, so an update also reactivates a mapping that
                // had been deactivated.
                dataPartitionMap.Status = true;

                context.DataPartitionMappings.Attach(dataPartitionMap);
                context.ObjectStateManager.ChangeObjectState(dataPartitionMap, System.Data.Entity.EntityState.Modified);
                context.SaveChanges();
            }
        }
        /// <summary>
        /// This method is used to delete Data Partition mapping from database
        /// </summary>
        /// <param name="dataPartitionMap">stores information of datapartition mapping</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();     
        /// NorbeVex.PartitionManagement.Model.DataPartitionMapping dataPartitionMapping=new NorbeVex.PartitionManagement.Model.DataPartitionMapping(); 
        /// dataPartitionMapping.Id=new Guid("BDFD858B-6E97-49C6-AE2C-6B04DB0EF1EE");
        /// dataPartitionMapping.DataPartitionId =new Guid("F367AB1C-4A7F-4D8E-9C9B-193D88A09DD5");       
        /// dataPartitionMapping.DataModuleId="427624E9-0C23-48D0-B217-1D71F89A816D";    
        /// dataPartitionMapping.DataServerId=new Guid("3ECF9057-BFD7-4827-9C35-4CDFD1894DCF");               
        /// dataPartitionDAL.UpdateDataPartitionMapping(dataPartitionMapping);  
        /// </code>
        /// </example>
        public void DeleteDataPartitionMapping(DataPartitionMapping dataPartitionMap)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                if (dataPartitionMap != null)
                {
                    // Setting Status and UpdatedOn has no effect on storage, because the row is
                    // physically removed by DeleteObject.
                    dataPartitionMap.Status = false;
                    dataPartitionMap.UpdatedOn = DateTime.Now;

                    context.DataPartitionMappings.Attach(dataPartitionMap);
                    context.DeleteObject(dataPartitionMap);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// This method is used to check whether the corresponding Data Partition mapping details already exist
        /// </summary>
        /// <param name="dataPartitiontMap">stores information of datapartition mapping</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.DAL.IDataPartitionDAL dataPartitionDAL= PartitionManagementServiceLocator.Resolve<NorbeVex.PartitionManagement.DAL.IDataPartitionDAL>();     
        /// NorbeVex.PartitionManagement.Model.DataPartitionMapping dataPartitionMapping=new NorbeVex.PartitionManagement.Model.DataPartitionMapping();       
        /// dataPartitionMapping.DataPartitionId =new Guid("F367AB1C-4A7F-4D8E-9C9B-193D88A09DD5");       
        /// dataPartitionMapping.DataModuleId="427624E9-0C23-48D0-B217-1D71F89A816D";    
        /// dataPartitionMapping.DataServerId=new Guid("3ECF9057-BFD7-4827-9C35-4CDFD1894DCF");    
        /// bool bStatus = dataPartitionDAL.IsMapped(dataPartitionMapping);
        /// </code>
        /// </example>
        /// <returns>returns true or false</returns>
        public bool IsMapped(DataPartitionMapping dataPartitiontMap)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                int count = 0;

                // An empty id means a new mapping; otherwise the mapping's own row is excluded
                // from the count.
                if (dataPartitiontMap.Id == Guid.Empty)
                {
                    // The match uses only partition and module, not server and not status, so a
                    // module can appear at most once in each partition whatever server it maps to;
                    // inactive rows still count.
                    count = (from c in context.DataPartitionMappings
                             where c.DataPartitionId == dataPartitiontMap.DataPartitionId &&
                                    c.DataModuleId == dataPartitiontMap.DataModuleId &&
                                    c.DataPartitionId == dataPartitiontMap.DataPartitionId
                             select c).Count();
                }
                else
                {
                    count = (from c in context.DataPartitionMappings
                             where c.Id != dataPartitiontMap.Id &&
                                    c.DataPartitionId == dataPartitiontMap.DataPartitionId &&
                                    c.DataModuleId == dataPartitiontMap.DataModuleId &&
                                    c.DataPartitionId == dataPartitiontMap.DataPartitionId
                             select c).Count();
                }

                // True means no clashing mapping exists.
                return count == 0;
            }
        }
        /// <summary>
        /// This method is used to get Data Partition mapping details in database by id
        /// </summary>
        /// <param name="dataPartitionMappingId">stores information of Data Partition mapping id</param>
        /// <example>
        /// <code>
        /// NorbeVex.PartitionManagement.Model.DataPartitionMapping dataPartitionMap = new NorbeVex.PartitionManagement.Model.DataPartitionMapping();   
        /// dataPartitionMap = dataPartitionBl.GetDataPartitionMappingById(new Guid("68C85D06-785F-46C7-989B-B52576C34C3B"));
        /// </code>
        /// </example>
        /// <returns>returns datapartition</returns>
        public DataPartitionMapping GetDataPartitionMappingById(Guid dataPartitionMappingId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Inactive mappings are treated as absent and yield null.
                DataPartitionMapping dataPartionMapping = context.DataPartitionMappings.Include("DataServer")
                                                     .Include("DataModule").Where(c => c.Status == true && c.Id == dataPartitionMappingId).FirstOrDefault();

                if (dataPartionMapping != null && dataPartionMapping.DataServer != null)
                {
                    dataPartionMapping.DataServer = DecryptDataServer(dataPartionMapping.DataServer);
                }

                return dataPartionMapping;
            }
        }

        #endregion
    }
}
