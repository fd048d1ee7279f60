using NorbeVex.Model.AccessControlManagement;
using System.Collections.Generic;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// DAL for the data access
    /// </summary>
    public interface IDataAccessDAL
    {
        /// <summary>
        /// Takes no tenant or user argument, so any scoping must come from the implementation's own
        /// context. The result maps string to string.
        /// </summary>
        IDictionary<string, string> GetViewPrivilegesForEntity();

        /// <summary>
        /// Executes the data scope validation query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        object ExecuteDataScopeValidationQuery(string query);

        /// <summary>
        /// Executes the data scope validation query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        bool CheckAndExecuteDataScopeValidationQuery(string query);

        /// <summary>
        /// Gets the entity based data scope.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScopeName">Name of the data scope.</param>
        /// <returns></returns>
        EntityBasedDataScope GetEntityBasedDataScope(string entityIdentifier, string dataScopeName);

        /// <summary>
        /// Gets the data scope.
        /// </summary>
        /// <param name="dataScopeName">Name of the data scope.</param>
        /// <returns></returns>
        DataScope GetDataScope(string dataScopeName);

        /// <summary>
        /// Gets all data scope.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, DataScope> GetAllDataScope();

        /// <summary>
        /// Gets all data scope basedon entity.
        /// </summary>
        /// <param name="entityIds">The entity ids.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<string, DataScope>> GetAllDataScopeBasedonEntity(string[] entityIds);

        /// <summary>
        /// Gets the validated data scope fields.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <returns></returns>
        List<string> GetValidatedDataScopeFields(string query, string primaryKey);

        /// <summary>
        /// Gets the dynamic variable.
        /// </summary>
        /// <param name="dynamicVariableId">The dynamic variable id.</param>
        /// <returns></returns>
        DynamicVariable GetDynamicVariable(string dynamicVariableId);

        /// <summary>
        /// Gets the dynamic variables.
        /// </summary>
        /// <param name="dataScopeId">The data scope id.</param>
        /// <returns></returns>
        Dictionary<string, DynamicVariable> GetDynamicVariables(string dataScopeId);

        /// <summary>
        /// Gets the dynamic variables.
        /// </summary>
        /// <param name="dataScopeIds">The data scope ids.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<string, DynamicVariable>> GetDynamicVariables(string[] dataScopeIds);

        /// <summary>
        /// Executes the dynamic value query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        Dictionary<string, string> ExecuteDynamicValueQuery(string query);

        /// <summary>
        /// Gets the data scope filter data.
        /// </summary>
        /// <param name="executeQuery">The execute query.</param>
        /// <returns>List of Primary key values illustrated by query</returns>
        List<string> GetDataScopeFilterData(string executeQuery);

        /// <summary>
        /// Gets the validated data scope fields.
        /// </summary>
        /// <param name="executeQuery">The execute query.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        List<string> GetValidatedDataScopeFields(string executeQuery, string primaryKey, string connectionStringName);

        /// <summary>
        /// Executes the data scope validation query.
        /// </summary>
        /// <param name="executeQuery">The execute query.</param>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <returns></returns>
        object ExecuteDataScopeValidationQuery(string executeQuery, string connectionStringName);
    }
}
