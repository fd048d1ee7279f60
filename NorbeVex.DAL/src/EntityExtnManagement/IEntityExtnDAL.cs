using System;
using System.Collections.Generic;
using NorbeVex.Model.EntityExtnManagement;
using System.Data.SqlClient;
using NorbeVex.Library;

namespace NorbeVex.DAL.EntityExtnManagement
{
    /// <summary>
    /// Contract for entity extension columns. It covers creating and altering the extension table,
    /// the column metadata and column details, and allocation counts. CreateExtnTable and
    /// AlterExtnTable take the column metadata keyed by string, while the Add and Update metadata
    /// methods take a list. Callers must shape the data to match whichever form the method expects.
    /// The count methods are looked up by entity name and tenant, whereas most other members use
    /// the entity id.
    /// </summary>
    public interface IEntityExtnDAL
    {
        /// <summary>
        /// Creates the extn table.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="EntityExtnColumnMetadata">The entity extn column metadata.</param>
        void CreateExtnTable(string entityId, Dictionary<string, EntityExtnColumnMetadata> EntityExtnColumnMetadata);


        /// <summary>
        /// Alters the extn table.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="EntityExtnColumnMetadata">The entity extn column metadata.</param>
        void AlterExtnTable(string entityId, Dictionary<string, EntityExtnColumnMetadata> EntityExtnColumnMetadata);

        /// <summary>
        /// Add ExtnColumnMetatdata
        /// </summary>
        /// <param name="EntityExtnColumnMetadata">ExtnColumnMetatdata</param>
        void AddEntityExtnColumnMetatdata(string entityId, List<EntityExtnColumnMetadata> EntityExtnColumnMetadata);

        /// <summary>
        /// Update ExtnColumnMetatdata
        /// </summary>
        /// <param name="EntityExtnColumnMetadata">ExtnColumnMetatdata</param>
        void UpdateEntityExtnColumnMetatdata(string entityId, List<EntityExtnColumnMetadata> EntityExtnColumnMetadata);

        /// <summary>
        /// Updates the in use status.
        /// </summary>
        /// <param name="ExtnColumnDetailsId">The extn column details id.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        void UpdateInUseStatus(string ExtnColumnDetailsId, bool status);


        /// <summary>
        /// Gets the Extn ColumnDetai lsBy DataType.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="dataTypeId">Type of the data.</param>
        Dictionary<string, EntityExtnAvailableColumnDetails> GetEntityExtnColumnDeatailsByDataType(string entityId, string tenantId, string dataTypeId);

        /// <summary>
        /// Adds the extn column details.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="EntityExtnColumnDetails">The entity extn column details.</param>
        void AddExtnColumnDetails(string entityId, List<EntityExtnColumnDetails> EntityExtnColumnDetails);

        /// <summary>
        /// Gets the extn column details.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns>EntityExtnColumnDetails</returns>
        List<EntityExtnColumnDetails> GetExtnColumnDetails(string entityId);

        /// <summary>
        /// To get Available ExtnColumnDetails
        /// </summary>
        /// <param name="metaDataId">metaDataId</param>
        /// <returns>Available ExtnColumnDetails</returns>
        Dictionary<string, EntityExtnColumnDetails> GetAvailableExtnColumnDetails(string metaDataId);

        /// <summary>
        /// Saves the entity field column details.
        /// </summary>
        /// <param name="entityColumnDetailsId">The entity column details id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="userId">The user id.</param>
        void SaveEntityFieldColumnDetails(string entityColumnDetailsId, string entityId, string userId);

        /// <summary>
        /// To get AvailableExtnCount
        /// </summary>
        /// <param name="entityName">entityName</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>AvailableExtnCount</returns>
        Dictionary<string, int> GetAvailableEntityExtnFields(string entityName, string tenantId);

        /// <summary>
        /// To get AllocatedCount
        /// </summary>
        /// <param name="entityName">entityName</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>AllocatedCount</returns>
        Dictionary<string, int> GetAllocatedEntityExtn(string entityName, string tenantId);

        /// <summary>
        /// Gets the entity extn column metadata.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        Dictionary<string, EntityExtnColumnMetadata> GetEntityExtnColumnMetadata(string entityId);

        /// <summary>
        /// Gets the extn column details by metadata.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        Dictionary<string, EntityExtnColumnDetails> GetExtnColumnDetailsByMetadata(string entityId);
    }
}
