using System;
using System.Collections.Generic;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.VirtualEntityManagement;

namespace NorbeVex.DAL.VirtualEntityManagement
{
    /// <summary>
    /// IVirtualEntityDAL
    /// </summary>    
    public interface IVirtualEntityDAL : IEntityDAL<NorbeVex.Model.VirtualEntityManagement.VirtualEntity>
    {
        /// <summary>
        /// Method used to Save the VirtualEntity
        /// </summary>
        /// <param name="metadata">Virtual Entity object</param>
        /// <param name="featureId">featureId object</param>
        void SaveVirtualEntity(NorbeVex.Model.DataManagement.EntityMetaData metadata, string featureId);

        /// <summary>
        /// Method used to Save the VirtualEntity Feature Privilege
        /// </summary>
        /// <param name="metadata">Virtual Entity object</param>
        /// <param name="featureId">featureId object</param>
        void SaveVirtualEntityFeaturePrivilege(NorbeVex.Model.DataManagement.EntityMetaData metadata, string featureId);

        /// <summary>
        /// Method used to save the Virtual Entity privileges
        /// </summary>
        /// <param name="privileges">privileges</param>
        /// <param name="entityIdentifier">entityIdentifier</param>
        void SaveVirtualEntityPrivilege(List<Privilege> privileges, string entityIdentifier);

        /// <summary>
        /// Method used to save the Feature privileges
        /// </summary>
        /// <param name="privileges">privileges</param>
        /// <param name="featureCode">featureCode</param>
        void SaveFeaturePrivilege(List<Privilege> privileges, string featureCode);

        /// <summary>
        /// Method used to delete the Feature privileges
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void DeleteFeaturePrivilege(string entityId, string tenantId);

        /// <summary>
        /// Method used to delete the Virtual Entity column details
        /// </summary>
        /// <param name="entityId">entityId</param>
        void DeleteVirtualEntityColumnDetails(string entityId);

        /// <summary>
        /// Method used to delete the Virtual Entity column metadata
        /// </summary>
        /// <param name="entityId">entityId</param>
        void DeleteVirtualEntityColumnMetaData(string entityId);

        /// <summary>
        /// Method used to delete the Virtual Entity privileges
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void DeleteVirtualEntityPrivilege(string entityId, string tenantId);

        /// <summary>
        /// Method used to delete the privileges
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="privilegeIds">privilegeIds</param>
        void DeletePrivilege(string tenantId, string[] privilegeIds);

        /// <summary>
        /// Method used to delete the Entity Feature privileges
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void DeleteEntityFeaturePrivilege(string entityId, string tenantId);

        /// <summary>
        /// Method used to remove the Virtual Entity
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void RemoveVirtualEntity(string entityId, string tenantId);

        /// <summary>
        /// Method used to delete the Virtual Entity fields
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void DeleteVirtualEntityFields(string entityId, string tenantId);

        /// <summary>
        /// Method used to delete the Virtual Entity data values
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void DeleteVirtualEntityDataValues(string entityId, string tenantId);

        /// <summary>
        /// Method used to delete the Virtual Entity data
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        void DeleteVirtualEntityData(string entityId, string tenantId);

        /// <summary>
        /// Method used to get the primary key of the Virtual Entity data
        /// </summary>
        /// <param name="virtualEntity">virtualEntity</param>
        /// <returns>primary key</returns>
        string GetVirtualEntityDataPrimaryKey(NorbeVex.Model.VirtualEntityManagement.VirtualEntity virtualEntity);

        /// <summary>
        /// Method used to check whether the Virtual Entity exists
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>true if it exists</returns>
        bool CheckVirtualEntityExist(string entityId, string tenantId);

        /// <summary>
        /// Method used to check whether the Virtual Entity has dependencies
        /// </summary>
        /// <param name="entityName">entityName</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>true if it has dependencies</returns>
        bool CheckVirtualEntityDependency(string entityName, string tenantId);

        /// <summary>
        /// Method used to save the metadata and column details
        /// </summary>
        /// <param name="entityId">entityId</param>
        void SaveMetaDataAndColumnDetails(string entityId);

        /// <summary>
        /// key value pair(Entity Id, Columns Properties) about Entity Data.
        /// </summary>
        /// <param name="tenantId">Logged tenant Id</param>
        /// <param name="entityMetaData">Metadata of particular business entity</param>
        /// <param name="ids">Array of Entity Id's</param>
        /// <returns>Retrun key value pair(Entity Id, Columns Properties) about Entity Data</returns>
        Dictionary<string, string> SearchEntityData(string tenantId, EntityMetaData entityMetaData, string[] ids);

        /// <summary>
        /// Get Entity Data values(Documents, Notes and Activities)
        /// </summary>
        /// <param name="tenantId">Logged tenant Id</param>
        /// <param name="entityMetaData">Meta Data of Particular virtual entity</param>
        /// <param name="primaryKey">Entity Id</param>
        /// <returns>Entity Data</returns>
        string GetEntityData(string tenantId, EntityMetaData entityMetaData, string primaryKey);

        /// <summary>
        /// Method used to return the Virtual Entity Data based on the entity primary key
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="entityMetaData">entityMetaData</param>
        /// <param name="ids">ids</param>
        /// <returns>Dictionary</returns>
        Dictionary<string, string> SearchVirtualEntityData(string tenantId, EntityMetaData entityMetaData, string[] ids);

        /// <summary>
        /// Method used to return the Virtual Entity Data based on the entity primary key
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="entityMetaData">entityMetaData</param>
        /// <param name="primaryKey">primaryKey</param>
        /// <returns>string</returns>
        string GetVirtualEntityData(string tenantId, EntityMetaData entityMetaData, string primaryKey);
    }
}
