using System;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.EntityClient;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using System.ComponentModel;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Exceptions;
using System.Configuration;

namespace NorbeVex.PartitionManagement.Model
{
    #region Exceptions

    /// <summary>
    ///  Exception raised when any module is being referred by Partition mapping in DB.
    /// </summary>
    [Serializable]
    public class IsDataModuleReferredException : BaseException
    {
        /// <summary>
        /// Initializes an instance of IsDataModuleReferredException class
        /// </summary>
        public IsDataModuleReferredException()
        {
        }

        /// <summary>
        ///  Initializes an instance of IsDataModuleReferredException class
        /// </summary>
        /// <param name="message">Error message for the Exception</param>
        public IsDataModuleReferredException(string message) : base(message)
        {
        }

        /// <summary>
        ///  Initializes an instance of IsDataModuleReferredException class
        /// </summary>
        /// <param name="message">Error message for the Exception</param>
        /// <param name="ex">The Exception that is to be stored</param>
        public IsDataModuleReferredException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// The runtime serializer calls this constructor to rebuild the exception from serialized
        /// data. A [Serializable] exception without it cannot be deserialized.
        /// </summary>
        private IsDataModuleReferredException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }

    /// <summary>
    /// Exception type with the same shape as the others in this region: it has a message, an
    /// optional inner exception, and is serializable through BaseException.
    /// </summary>
    [Serializable]
    public class IsSetAsDefaultException : BaseException
    {
        /// <summary>
        /// Initializes an instance of IsSetAsDefaultException class.
        /// </summary>
        public IsSetAsDefaultException()
        {
        }

        /// <summary>
        /// Initializes an instance of IsSetAsDefaultException class.
        /// </summary>
        /// <param name="message">Error message for the Exception</param>
        public IsSetAsDefaultException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes an instance of IsSetAsDefaultException class.
        /// </summary>
        /// <param name="message">Error message for the Exception</param>
        /// <param name="ex">The Exception that is to be stored</param>
        public IsSetAsDefaultException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Deserialization constructor, needed to rebuild this exception when it is serialized.
        /// </summary>
        private IsSetAsDefaultException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }

    /// <summary>
    /// Counterpart of IsDataModuleReferredException for data servers, with the same constructors
    /// and serialization support.
    /// </summary>
    [Serializable]
    public class IsDataServerReferredException : BaseException
    {
        /// <summary>
        ///  Initializes an instance of IsDataServerReferredException class.
        /// </summary>
        public IsDataServerReferredException()
        {
        }

        /// <summary>
        ///  Initializes an instance of IsDataServerReferredException class.
        /// </summary>
        /// <param name="message">Error message for the Exception</param>
        public IsDataServerReferredException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///  Initializes an instance of IsDataServerReferredException class.
        /// </summary>
        /// <param name="message">Error message for the Exception</param>
        /// <param name="ex">The Exception that is to be stored</param>
        public IsDataServerReferredException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Deserialization constructor, needed to rebuild this exception when it is serialized.
        /// </summary>
        private IsDataServerReferredException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }

    /// <summary>
    /// Exception type for connection string errors, built like the other exceptions here on
    /// BaseException.
    /// </summary>
    [Serializable]
    public class InvalidConnectionStringException : BaseException
    {
        /// <summary>
        /// Initializes an instance of InvalidConnectionStringException class.
        /// </summary>
        public InvalidConnectionStringException()
        {
        }

        /// <summary>
        /// Initializes an instance of InvalidConnectionStringException class.
        /// </summary>
        /// <param name="message">message</param>
        public InvalidConnectionStringException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes an instance of InvalidConnectionStringException class.
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="ex">ex</param>
        public InvalidConnectionStringException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Deserialization constructor, needed to rebuild this exception when it is serialized.
        /// </summary>
        private InvalidConnectionStringException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }
    #endregion

    #region Model Classes

    /// <summary>
    /// This class is used to map the DataServer columns and its values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataServer
    {
        /// <summary>
        /// Id : 
        /// This property is used to map the Id column of the DataServers table.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Name : 
        /// This property is used to map the Name column of the DataServers table.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// ServerAddress : 
        /// This property is used to map the ServerAddress column of the DataServers table.
        /// </summary>
        [DataMember]
        public string ServerAddress { get; set; }

        /// <summary>
        /// DataBaseName : 
        /// This property is used to map the DataBaseName column of the DataServers table.
        /// </summary>
        [DataMember]
        public string DataBaseName { get; set; }

        /// <summary>
        /// ConnectionString : 
        /// This property is used to map the ConnectionString column of the DataServers table.
        /// </summary>
        [DataMember]
        public string ConnectionString { get; set; }

        /// <summary>
        /// Status : 
        /// This property is used to map the Status column of the DataServers table.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// CreatedBy : 
        /// This property is used to map the CreatedBy column of the DataServers table.
        /// </summary>
        [DataMember]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// CreatedOn : 
        /// This property is used to map the CreatedOn column of the DataServers table.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// UpdatedBy : 
        /// This property is used to map the UpdatedBy column of the DataServers table.
        /// </summary>
        [DataMember]
        public Guid? UpdatedBy { get; set; }

        /// <summary>
        /// UpdatedOn : 
        /// This property is used to map the UpdatedOn column of the DataServers table.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }
    }

    /// <summary>
    /// This class is used to map the DataModule columns and its values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataModule
    {
        /// <summary>
        /// Id : 
        /// This property is used to map the Id column of the DataModules table.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// DataModuleName : 
        /// This property is used to map the DataModuleName column of the DataModules table.
        /// </summary>
        [DataMember]
        public string DataModuleName { get; set; }

        /// <summary>
        /// DataModuleCode : 
        /// This property is used to map the DataModuleCode column of the DataModules table.
        /// </summary>
        [DataMember]
        public string DataModuleCode { get; set; }

        /// <summary>
        /// Description : 
        /// This property is used to map the Description column of the DataModules table.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// CreateScript : 
        /// This property is used to map the CreateScript column of the DataModules table.
        /// </summary>
        [DataMember]
        public string CreateScript { get; set; }

        /// <summary>
        /// UpdateScript : 
        /// This property is used to map the UpdateScript column of the DataModules table.
        /// </summary>
        [DataMember]
        public string UpdateScript { get; set; }

        /// <summary>
        /// Status : 
        /// This property is used to map the Status column of the DataModules table.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// CreatedBy : 
        /// This property is used to map the CreatedBy column of the DataModules table.
        /// </summary>
        [DataMember]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// CreatedOn : 
        /// This property is used to map the CreatedOn column of the DataModules table.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// UpdatedBy : 
        /// This property is used to map the UpdatedBy column of the DataModules table.
        /// </summary>
        [DataMember]
        public Guid? UpdatedBy { get; set; }

        /// <summary>
        /// UpdatedOn : 
        /// This property is used to map the UpdatedOn column of the DataModules table.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }
    }

    /// <summary>
    /// This class is used to map the DataPartition columns and its values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataPartition
    {
        /// <summary>
        /// Id : 
        /// This property is used to map the Id column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// DataPartitionName : 
        /// This property is used to map the DataPartitionName column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public string DataPartitionName { get; set; }

        /// <summary>
        /// Description : 
        /// This property is used to map the Description column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// IsDefault : 
        /// This property is used to map the IsDefault column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Status : 
        /// This property is used to map the Status column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// CreatedBy : 
        /// This property is used to map the CreatedBy column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// CreatedOn : 
        /// This property is used to map the CreatedOn column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// UpdatedBy : 
        /// This property is used to map the UpdatedBy column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public Guid? UpdatedBy { get; set; }

        /// <summary>
        /// UpdatedOn : 
        /// This property is used to map the UpdatedOn column of the DataPartitions table.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        /// <summary>
        /// DataPartitionMappings : 
        /// This property is used to map the Navigation for DataPartitions.
        /// </summary>
        [DataMember]
        public ICollection<DataPartitionMapping> DataPartitionMappings { get; set; }        
    }

    /// <summary>
    /// This class is used to map the DataPartitionMapping columns and its values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataPartitionMapping
    {
        /// <summary>
        /// Id : 
        /// This property is used to map the Id column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// DataModuleId : 
        /// This property is used to map the DataModuleId column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public Guid DataModuleId { get; set; }

        /// <summary>
        /// DataServerId : 
        /// This property is used to map the DataServerId column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public Guid DataServerId { get; set; }

        /// <summary>
        /// DataPartitionId : 
        /// This property is used to map the DataPartitionId column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public Guid DataPartitionId { get; set; }

        /// <summary>
        /// Status : 
        /// This property is used to map the Status column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// CreatedBy : 
        /// This property is used to map the CreatedBy column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// CreatedOn : 
        /// This property is used to map the CreatedOn column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// UpdatedBy : 
        /// This property is used to map the UpdatedBy column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public Guid? UpdatedBy { get; set; }

        /// <summary>
        /// UpdatedOn : 
        /// This property is used to map the UpdatedOn column of the DataPartitionMappings table.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        /// <summary>
        /// DataServer : 
        /// This property is used to map the DataServer Object for DataPartitionMapping
        /// </summary>
        [DataMember]
        public DataServer DataServer { get; set; }

        /// <summary>
        /// DataModule : 
        /// This property is used to map the DataModule Object for DataPartitionMapping
        /// </summary>
        [DataMember]
        public DataModule DataModule { get; set; }
    }

    #endregion

    #region Object Context
    ///<summary>
    ///This class is maps DataPartition Information
    ///</summary>
    internal class PartitionManagementModelContext : ObjectContext
    {
        /// <summary>
        /// This must equal the EntityContainer name in the conceptual model loaded through the
        /// metadata resources. If it does not match, the context cannot resolve the unqualified
        /// entity set names used below.
        /// </summary>
        private const string defaultContainerName = "PartitionManagementContainer1";

        /// <summary>
        /// Initializes a new PartitionManagementModelContext object using the EntityConnection passed as parameter,
        /// and initializes the container name from the parameter passed
        /// </summary>
        public PartitionManagementModelContext(EntityConnection connection)
            : base(connection, PartitionManagementModelContext.defaultContainerName)
        {
            // Lazy loading is off so a query returns only the rows asked for. The
            // DataPartitionMappings, DataServer and DataModule navigation properties stay null
            // unless a query includes them or they are loaded explicitly.
            this.ContextOptions.LazyLoadingEnabled = false;
            // Proxy creation is off so queries return instances of these exact classes. The WCF
            // DataContractSerializer knows these types but not runtime-generated proxy subclasses,
            // so proxies could not be sent as data contracts.
            this.ContextOptions.ProxyCreationEnabled = false;
            // NoTracking means rows read through this set are not attached to the context. Reading
            // the same row twice yields two separate objects, and SaveChanges does not see edits
            // to them unless they are attached first.
            DataPartitions.MergeOption = MergeOption.NoTracking;
            DataModules.MergeOption = MergeOption.NoTracking;
            DataPartitionMappings.MergeOption = MergeOption.NoTracking;
            DataPartitions.MergeOption = MergeOption.NoTracking;
        }

        #region ObjectSet Properties

        /// <summary>
        /// This stays null until DataModules is first read.
        /// </summary>
        private ObjectSet<DataModule> _DataModule;
        /// <summary>
        ///  ObjectSet to operate on DataModules table.
        /// </summary>
        public ObjectSet<DataModule> DataModules
        {
            // The ObjectSet is created on first access and reused for the life of this context.
            // The string must equal the entity set name in the model's container.
            get { return _DataModule ?? (_DataModule = CreateObjectSet<DataModule>("DataModules")); }
        }

        private ObjectSet<DataServer> _DataServer;
        /// <summary>
        /// ObjectSet to operate on DataServers Table.
        /// </summary>
        public ObjectSet<DataServer> DataServers
        {
            // The ObjectSet is created on first access and cached. "DataServers" must match the
            // entity set name in the model.
            get { return _DataServer ?? (_DataServer = CreateObjectSet<DataServer>("DataServers")); }
        }

        private ObjectSet<DataPartition> _DataPartition;
        /// <summary>
        /// ObjectSet to operate on DataPartitions Table.
        /// </summary>
        public ObjectSet<DataPartition> DataPartitions
        {
            // The ObjectSet is created on first access and cached. "DataPartitions" must match the
            // entity set name in the model.
            get { return _DataPartition ?? (_DataPartition = CreateObjectSet<DataPartition>("DataPartitions")); }
        }

        private ObjectSet<DataPartitionMapping> _DataPartitionMapping;
        /// <summary>
        /// ObjectSet to operate on DataPartitionMappings Table.
        /// </summary>
        public ObjectSet<DataPartitionMapping> DataPartitionMappings
        {
            // The ObjectSet is created on first access and cached. "DataPartitionMappings" must
            // match the entity set name in the model.
            get { return _DataPartitionMapping ?? (_DataPartitionMapping = CreateObjectSet<DataPartitionMapping>("DataPartitionMappings")); }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Used to get Connection String
    /// </summary>
    public class PartitionManagementConstant
    {
        /// <summary>
        /// Used to get EntityConnection Object
        /// </summary>
        internal static EntityConnection GetEntitiyConnectionObject()
        {
            // The settings object is used below without a null check. If the lookup finds no entry
            // and returns null, the first property access below throws a NullReferenceException.
            ConnectionStringSettings connSettings = DbMetaData.GetConnectionString("NorbeVexConnectionString");

            EntityConnectionStringBuilder entityConnectionStringBuilder = new EntityConnectionStringBuilder();
            // The model is named in this assembly: a res://*/ search makes EF ask System.Web whether
            // it is hosted, which under Mono swaps a non-web process's configuration for the web one.
            entityConnectionStringBuilder.Metadata = " res://NorbeVex.PartitionManagement/Model.PartitionManagementModel.csdl|res://NorbeVex.PartitionManagement/Model.PartitionManagementModel.ssdl|res://NorbeVex.PartitionManagement/Model.PartitionManagementModel.msl";
            // This is the ADO.NET provider invariant name from the configuration entry. Entity
            // Framework uses it to pick the store provider, so the entry must declare it.
            entityConnectionStringBuilder.Provider = connSettings.ProviderName;
            // The plain ADO.NET connection string from configuration becomes the inner store
            // connection. The builder quotes it so its own semicolons do not split the outer
            // entity connection string.
            entityConnectionStringBuilder.ProviderConnectionString = connSettings.ConnectionString;
            // Each call returns a new, unopened connection, and the caller owns it. The context
            // opens it on first query, and the caller is responsible for disposing it along with
            // the context.
            return new EntityConnection(entityConnectionStringBuilder.ConnectionString);
        }
    }

}
