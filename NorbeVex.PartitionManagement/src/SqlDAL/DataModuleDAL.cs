/*
 * Stores and reads data module records through the Entity Framework model context. Each method
 * opens its own context from the shared connection object and disposes it before returning, so no
 * context or tracked entity carries over between calls. Reads and the delete lookup see only rows
 * whose Status is true, while the name and code checks count every row whatever its Status. The
 * check methods return true when a value is free: either no clashing row exists or no active
 * partition mapping points at the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorbeVex.PartitionManagement.DAL;
using NorbeVex.PartitionManagement.Model;

namespace NorbeVex.PartitionManagement.SqlDAL
{
    class DataModuleDAL : IDataModuleDAL
    {
        /// <summary>
        /// CreatedOn is stamped with local time on the caller's own object, which is the instance
        /// added and saved, and its Id is read back after SaveChanges.
        /// </summary>
        public Guid AddDataModule(DataModule dataModule)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                dataModule.CreatedOn = System.DateTime.Now;
                context.DataModules.AddObject(dataModule);
                context.SaveChanges();
                return dataModule.Id;
            }
        }

        public Dictionary<Guid, DataModule> GetAllDataModule()
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Rows are keyed by Id, and a table with no active rows yields an empty
                // dictionary.
                return context.DataModules.Where(c => c.Status == true).ToDictionary(c => c.Id, c => c);
            }
        }

        public DataModule GetDataModuleById(System.Guid dataModuleId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Returns null when no row has this Id or when the matching row has Status false.
                return context.DataModules.Where(c => c.Status == true && c.Id == dataModuleId).FirstOrDefault();
            }
        }

        public void UpdateDataModule(DataModule dataModule)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // The entity is attached and forced to Modified, so every mapped column is written
                // from the caller's object without reading the row first, including fields the
                // caller left unset.
                dataModule.UpdatedOn = System.DateTime.Now;
                context.DataModules.Attach(dataModule);
                context.ObjectStateManager.ChangeObjectState(dataModule, System.Data.Entity.EntityState.Modified);
                context.SaveChanges();
            }
        }

        public void DeleteDataModule(System.Guid dataModuleId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // Only an active row is looked up, so an unknown or already inactive Id leaves the
                // store untouched.
                DataModule dataModule = context.DataModules.Where(c => c.Status == true && c.Id == dataModuleId).FirstOrDefault();
                if (dataModule != null)
                {
                    dataModule.Status = false;
                    dataModule.UpdatedOn = System.DateTime.Now;
                    context.DataModules.Attach(dataModule);
                    // DeleteObject marks the entity for deletion, so SaveChanges removes the row.
                    context.DeleteObject(dataModule);
                    context.SaveChanges();
                }
            }
        }

        public bool CheckDataModuleNameEntered(string dataModuleName, System.Guid dataModuleId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                int count = 0;

                // Guid.Empty means the record is new, so every row with the name counts. Otherwise
                // the record's own row is left out. For example, saving module X under its current
                // name "A" gives a count of 0 and returns true.
                if (dataModuleId == Guid.Empty)
                {
                    count = context.DataModules.Where(c => c.DataModuleName == dataModuleName).Count();
                }
                else
                {
                    count = context.DataModules.Where(c => c.DataModuleName == dataModuleName && c.Id != dataModuleId).Count();
                }
                return count == 0;
            }
        }

        public bool CheckDataModuleReferred(System.Guid dataModuleID)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                // True means no active mapping uses the module.
                return (context.DataPartitionMappings.Where(c => c.Status == true && c.DataModuleId == dataModuleID).Count() == 0);
            }
        }

        public bool CheckDataModuleCodeEntered(string dataModuleCode, Guid dataModuleId)
        {
            using (PartitionManagementModelContext context = new PartitionManagementModelContext(PartitionManagementConstant.GetEntitiyConnectionObject()))
            {
                int count = 0;
                // Applies the same rule as the name check to DataModuleCode.
                if (dataModuleId == Guid.Empty)
                {
                    count = context.DataModules.Where(c => c.DataModuleCode == dataModuleCode).Count();
                }
                else
                {
                    count = context.DataModules.Where(c => c.DataModuleCode == dataModuleCode && c.Id != dataModuleId).Count();
                }
                return count == 0;
            }
        }

    }
}
