using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Security.AccessControl;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL
{
    /// <summary>
    /// 	    Query class is used to create the command for database operation.
    ///   
    ///       Class_Diagram#Query
    ///   
    /// 	<seealso cref="FetchQuery"/>,
    /// 	<seealso cref="InsertQuery"/>,
    /// 	<seealso cref="UpdateQuery"/>,
    /// 	<seealso cref="DeleteQuery"/>,
    /// 
    /// 	<example>
    ///         <code title="Construction">
    ///     Query query;
    /// 
    ///     //Data Acccess Layer
    ///     public EmployeeInfo GetEmployeeInfo(string serviceProvider,int empID)
    ///     {
    ///         query = new FetchQuery((serviceProvider == null) ? ConfigurationReader.PrimaryConnectionStringName : serviceProvider);
    ///         query.TenantColumn = "TenantId";
    ///         query.PrimaryTableName = "EmployeeInfo";
    ///         query.SelectCondition = new StringBuilder("Select * from EmployeeInfo ");
    ///         query.FilterCondition.Append("EmployeeID = @EmployeeID");
    ///         
    ///         query.AddParameter("EmployeeID", empID);
    ///         IDataReader reader = new Database(serviceProvider).ExecuteReader(query.GetCommand(UserIdentity.TenantID));
    ///     }
    ///         </code>                   
    /// 	</example>
    /// </summary>
    public class Query
    {
        /// <summary>
        /// Backing field for TenantColumn. A null or empty value means the default column name is
        /// used.
        /// </summary>
        private string _tenantColumn;
        private string _operationalTenantId;
        private string _tenantBridgeCondition;

        /// <summary>
        /// Column name used to check whether a caller's query already carries a tenant condition.
        /// It defaults to "TenantId" when unset or empty.
        /// </summary>
        public string TenantColumn
        {
            get
            {
                if (string.IsNullOrEmpty(_tenantColumn))
                {
                    return "TenantId";
                }
                return _tenantColumn;
            }
            set
            {
                _tenantColumn = value;
            }
        }

        /// <summary>
        /// Expression put on the left of the tenant IN (...) filter. An explicit value wins.
        /// Without one, the entity's bridge condition is used if it is non-empty. Otherwise it
        /// falls back to TenantColumn.
        /// </summary>
        public string TenantBridgeCondition
        {
            get
            {
                // The entity-based bridge condition is used only when nothing was set explicitly,
                // so a caller's value always overrides it.
                if (string.IsNullOrEmpty(_tenantBridgeCondition) && EntityTenantScope != null && EntityTenantScope.EntityBasedTenantScope != null &&  !string.IsNullOrEmpty(EntityTenantScope.EntityBasedTenantScope.BridgeCondition))
                {
                    return EntityTenantScope.EntityBasedTenantScope.BridgeCondition;
                }
                else if (string.IsNullOrEmpty(_tenantBridgeCondition))
                {
                    return TenantColumn;
                }
                return _tenantBridgeCondition;
            }
            set
            {
                _tenantBridgeCondition = value;
            }
        }

        private DbCommand _dbCommand;

        #region Public Members

        public DataScope DataScope { get; set; }

        public EntityBasedDataScope EntityBasedDataScope { get; set; }

        public EntityTenantScope EntityTenantScope { get; set; }

        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Tenant the tenant-scope lookups and filters act for.
        /// </summary>
        public string OperationalTenantId
        {
            get
            {
                return _operationalTenantId;
            }
            set
            {
                // A null or empty value falls back to the signed-in user's tenant. After a set,
                // the field therefore holds the user's tenant rather than the empty input. The
                // getter returns null only if the setter was never called.
                if (string.IsNullOrEmpty(value))
                {
                    _operationalTenantId = NorbeVex.Library.UserIdentity.TenantID;
                }
                else
                {
                    _operationalTenantId = value;
                }
            }
        }
        #endregion

        #region Constructor
        #region Constructors

        /// <summary>
        /// Constructor using Connection String and DataScope
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        public Query(string connectionStringName, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
        {
            // Only the provider factory of the database is used here, so the command is built for
            // that provider. The connection itself is not kept.
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName).DbProviderFactory.CreateCommand();
            DataScope = dataScope;
            EntityBasedDataScope = entityBasedDataScope;
        }

        /// <summary>
        /// Constructor using Connection String and DataScope
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        public Query(string connectionStringName, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
        {
            // With no operational tenant, the database is resolved from the connection string name
            // alone. With one, the tenant id is passed as well when choosing the database.
            if (string.IsNullOrEmpty(operationalTenantId))
            {
                _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName).DbProviderFactory.CreateCommand();
            }
            else
            {
                _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName, operationalTenantId).DbProviderFactory.CreateCommand();
            }
            
            DataScope = dataScope;
            EntityBasedDataScope = entityBasedDataScope;

            // Assigned after the command is created. An empty id is then replaced by the user's
            // tenant in the setter, but the database choice above used the raw argument.
            OperationalTenantId = operationalTenantId;
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="connectionStringSettings"></param>
        public Query(ConnectionStringSettings connectionStringSettings)
        {
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringSettings).DbProviderFactory.CreateCommand();
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="connectionStringSettings"></param>
        public Query(ConnectionStringSettings connectionStringSettings, DataScope dataScope, EntityBasedDataScope entityBasedDataScope)
        {
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringSettings).DbProviderFactory.CreateCommand();
            DataScope = dataScope;
            EntityBasedDataScope = entityBasedDataScope;
        }

        /// <summary>
        /// Constructor using Connection String 
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        public Query(string connectionStringName)
        {
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName).DbProviderFactory.CreateCommand();
        }

        /// <summary>
        /// Constructor using Connection String 
        /// </summary>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        public Query(string connectionStringName,string tenantId)
        {
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName,tenantId).DbProviderFactory.CreateCommand();
        }
        #endregion constructors

        /// <summary>
        /// Constructor using Connection String and DataScope
        /// </summary>
        /// <param name="entityIdentifier">EntityIdentifier is unique name of the Table</param>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        /// <param name="entityBasedDataScope"></param>
        /// <param name="operationalTenantId">Tenant Id</param>
        public Query(string entityIdentifier, string connectionStringName, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
        {
            // Same database selection as the constructor above. Here the entity identifier is also
            // stored so the tenant scope can be loaded.
            if (string.IsNullOrEmpty(operationalTenantId))
            {
                _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName).DbProviderFactory.CreateCommand();
            }
            else
            {
                _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName, operationalTenantId).DbProviderFactory.CreateCommand();
            }
            
            DataScope = dataScope;
            EntityBasedDataScope = entityBasedDataScope;
            EntityIdentifier = entityIdentifier;
            // OperationalTenantId and EntityIdentifier must both be set before _InitTenantScope,
            // because the lookup reads both.
            OperationalTenantId = operationalTenantId;

            // Loads the tenant scope for this entity. FetchQuery later turns it into a tenant
            // filter.
            _InitTenantScope();
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="entityIdentifier">EntityIdentifier is unique name of the Table</param>
        /// <param name="connectionStringSettings">ConnectionString Settings whichis to be used to connect to the database.</param>
        public Query(string entityIdentifier, ConnectionStringSettings connectionStringSettings, string operationalTenantId)
        {
            // This overload never passes the tenant id to the database factory. The tenant id is
            // used only for the scope lookup.
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringSettings).DbProviderFactory.CreateCommand();
            EntityIdentifier = entityIdentifier;
            OperationalTenantId = operationalTenantId;
            _InitTenantScope();
        }

        /// <summary>
        /// Constructor using ConnectionStringSettings 
        /// </summary>
        /// <param name="entityIdentifier">EntityIdentifier is unique name of the Table</param>
        /// <param name="connectionStringSettings">ConnectionString Settings whichis to be used to connect to the database.</param>
        /// <param name="dataScope">DataScope which is to be used to filter the data's</param>
        /// <param name="entityBasedDataScope"></param>
        /// <param name="operationalTenantId">Tenant Id</param>
        public Query(string entityIdentifier, ConnectionStringSettings connectionStringSettings, DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string operationalTenantId)
        {
            _dbCommand = CelloDbFactory.CreateDataBase(connectionStringSettings).DbProviderFactory.CreateCommand();
            DataScope = dataScope;
            EntityBasedDataScope = entityBasedDataScope;
            EntityIdentifier = entityIdentifier;
            OperationalTenantId = operationalTenantId;
            _InitTenantScope();
        }

        /// <summary>
        /// Constructor using Connection String 
        /// </summary>
        /// <param name="entityIdentifier">EntityIdentifier is unique name of the Table</param>
        /// <param name="connectionStringName">ConnectionString name which is to be used to connect to the database.</param>
        public Query(string entityIdentifier, string connectionStringName, string operationalTenantId)
        {
            if (string.IsNullOrEmpty(operationalTenantId))
            {
                _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName).DbProviderFactory.CreateCommand();
            }
            else
            {
                _dbCommand = CelloDbFactory.CreateDataBase(connectionStringName, operationalTenantId).DbProviderFactory.CreateCommand();
            }

            EntityIdentifier = entityIdentifier;
            OperationalTenantId = operationalTenantId;
            // Called last, so the scope lookup sees the final OperationalTenantId, including the
            // fallback to the user's tenant.
            _InitTenantScope();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Creates and returns a parameter object.
        /// </summary>
        /// <returns>Newly create Parameter</returns>
        public DbParameter CreateParameter()
        {
            return _dbCommand.CreateParameter();
        }
        /// <summary>
        /// Adds a new parameter to the parameter collection in DbCommand
        /// </summary>
        /// <param name="parameter">DbParameter</param>
        public void AddParameter(DbParameter parameter)
        {
            // The parameter is added as given. Its name is not checked against names already in
            // the collection.
            _dbCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// Adds a new parameter to the parameter collection.
        /// </summary>
        /// <param name="parameterName">name of the parameter </param>
        /// <param name="value">value of the parameter</param>
        public void AddParameter(string parameterName, object value)
        {
            DbParameter parameter = _dbCommand.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value;
            _dbCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// Adds a new parameter to the parameter collection.
        /// </summary>
        /// <param name="parameterName">name of the parameter </param>
        /// <param name="value">value of the parameter</param>
        public void AddNullableParameter(string parameterName, object value)
        {
            // A null value becomes DBNull.Value, so the parameter is sent as a database NULL
            // rather than left without a value.
            if (value == null)
            {
                AddParameter(parameterName, DBNull.Value);
            }
            else
            {
                AddParameter(parameterName, value);
            }
        }

        /// <summary>
        /// Returns the DbCommand object of the Query
        /// </summary>
        /// <returns></returns>
        public virtual DbCommand GetCommand()
        {
            return _dbCommand;
        }

        /// <summary>
        /// Returns the DbCommand object of the Query
        /// </summary>
        /// <returns></returns>
        public virtual DbCommand GetCommand(string tenantId)
        {
            DbParameter parameter = CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            _dbCommand.Parameters.Add(parameter);
            return _dbCommand;
        }

        public string PrimaryTableName
        {
            get;
            set;
        }
        #endregion Methods

        /// <summary>
        /// Builds EntityTenantScope for EntityIdentifier and OperationalTenantId. When no
        /// operational tenant is set, nothing is loaded and EntityTenantScope stays null, so
        /// FetchQuery adds no tenant filter.
        /// </summary>
        void _InitTenantScope()
        {
            IEntityTenantScopeDAL entityTenantScopeDAL = (IEntityTenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(IEntityTenantScopeDAL));

            if (!string.IsNullOrEmpty(OperationalTenantId))
            {
                EntityTenantScope = entityTenantScopeDAL.GetEntityTenantScopeByEntity(EntityIdentifier, OperationalTenantId);

                // Any missing part of the stored scope triggers the fallback. Only the null parts
                // are filled in below, so parts that were configured are kept.
                if (EntityTenantScope==null || EntityTenantScope.ViewTenantScope == null || EntityTenantScope.EditTenantScope == null || EntityTenantScope.DeleteTenantScope == null)
                {
                    var tenantScopeDAL = (ITenantScopeDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantScopeDAL));
                    // This is the scope id that FetchQuery compares for the
                    // single-operational-tenant branch. A fallback scope therefore limits the
                    // filter to OperationalTenantId.
                    TenantScope all = tenantScopeDAL.GetTenantScope("52e4a5ee-db8f-e111-95b3-000c29c8e241");
                    EntityBasedTenantScope entityScope = tenantScopeDAL.GetEntityBasedTenantScope(EntityIdentifier);

                    if (EntityTenantScope == null)
                    {
                        // With no stored scope, one is built with the same default for view, edit
                        // and delete, plus the entity's bridge condition.
                        EntityTenantScope = new EntityTenantScope();
                        EntityTenantScope.EntityId = EntityIdentifier;
                        EntityTenantScope.TenantId = OperationalTenantId;
                        EntityTenantScope.EntityBasedTenantScope = entityScope;
                        EntityTenantScope.DeleteTenantScope = EntityTenantScope.EditTenantScope = EntityTenantScope.ViewTenantScope = all;
                    }
                    else
                    {
                        // Each operation is filled independently, so, for example, a configured
                        // view scope survives while edit and delete get the default.
                        if (EntityTenantScope.ViewTenantScope == null)
                        {
                            EntityTenantScope.ViewTenantScope = all;
                        }
                        if (EntityTenantScope.EditTenantScope == null)
                        {
                            EntityTenantScope.EditTenantScope = all;
                        }
                        if (EntityTenantScope.DeleteTenantScope == null)
                        {
                            EntityTenantScope.DeleteTenantScope = all;
                        }

                    }
                }
            }


        }
    }
}
