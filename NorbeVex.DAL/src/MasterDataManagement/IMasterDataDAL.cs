using NorbeVex.Model.MasterDataManagement;

using NorbeVex.Library.Configuration;


namespace NorbeVex.DAL.MasterDataManagement
{
    /// <summary>
    /// Master Data Interface.
    /// </summary>
    public interface IMasterDataDAL<T> : IEntityDAL<T>
    {
        /// <summary>
        /// Gets or sets the name of the master data.
        /// </summary>
        /// <value>The name of the master data.</value>
        string MasterDataName { get; set;}

        /// <summary>
        /// Gets or sets the master data.
        /// </summary>
        /// <value>The master data.</value>
        T MasterData { get; set;}
        
        
        /// <summary>
        /// Gets the child data.
        /// </summary>
        /// <param name="masterDataColumnElement">The master data column element.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        ChildData GetChildData(MasterDataColumnElement masterDataColumnElement, string tenantId);

        /// <summary>
        /// Gets the child relation row count.
        /// </summary>
        /// <param name="childRelation">The child relation.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <returns></returns>
        int GetChildRelationRowCount(ChildRelation childRelation, string tenantId, string referenceId);
    }
}
