/*
 * Stores, reads and deletes service endpoint definitions in the ServiceEndpoints table, using
 * T-SQL text assembled with StringBuilder and values bound as named parameters. The three read
 * methods select the same column list and turn each row into an object through
 * GetServiceEndpointFromReader. Create and Update bind the shared columns through AddParams and
 * then add their own extra parameters. Each call opens its own Database through CelloDbFactory
 * with a fixed connection string name, so the class keeps no state between calls. SOAP and REST
 * settings are flattened into nullable columns and rebuilt on read only when a marker column is
 * non-empty.
 */
using System;
using System.IdentityModel.Tokens;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Integration.DAL;

namespace NorbeVex.Integration.SqlDAL
{
    /// <summary>
    /// Data access implementation of ICelloServiceEndpointDAL; it has no fields, so instances carry
    /// no state and any method can be called in any order.
    /// </summary>
    public class CelloServiceEndpointDAL : ICelloServiceEndpointDAL
    {
        #region CelloServiceEndpoint Methods

        /// <summary>
        /// Searches the service endpoints of the specified tenant.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [SuppressMessage( "Microsoft.Security" , "CA2100:Review SQL queries for security vulnerabilities" )]
        public Dictionary<string, CelloServiceEndpoint> Search( string name , string tenantId )
        {
            // Every public method builds its own Database and DbCommand, so nothing is shared or
            // reused across calls.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            // This column list must stay in step with the names read in
            // GetServiceEndpointFromReader; a column dropped here makes that indexer lookup fail
            // when the row is read.
            StringBuilder adapterQuery = new StringBuilder("SELECT Id, Name, TenantId, Description,");
            adapterQuery.Append(" EndpointURL, SOAPAction, RPSTSEndpointURL, STSEndpointURL, MessageModifierEndpointURL, ServiceCertificate,");
            adapterQuery.Append(" ClientCertificate, CredentialType, SecurityKeyType, EstablishSecurityContext, NegotiateServiceCredential,");
            adapterQuery.Append(" UserName, Password, InputXML, OutputXML,");
            adapterQuery.Append(" ContentType, Encoding, RequestTimeout, RequestMethod, RequestParameters, HeaderParameters,");
            adapterQuery.Append(" CreatedBy, CreatedOn, UpdatedBy, UpdatedOn, Status");
            // The tenant filter is always applied here, so the search never returns endpoints
            // belonging to another tenant. Rows with a Status other than 1 are hidden from every
            // read method.
            adapterQuery.Append(" FROM ServiceEndpoints WHERE Status=1 AND TenantId=@TenantId");

            // An empty or null name adds no name filter, so every active endpoint of the tenant is
            // returned.
            if ( !String.IsNullOrEmpty( name ) )
            {
                adapterQuery.Append( " AND Name LIKE @Name" );
                // The term is wrapped in % wildcards for a substring match, so "pay" matches a
                // Name of "Payroll" or "Prepay". A % or _ typed in the name keeps its LIKE
                // meaning.
                DbHelper.AddParameter( "@Name" , "%" + name + "%" , database , cmd );
            }
            DbHelper.AddParameter( "@TenantId" , tenantId , database , cmd );
            cmd.CommandText = adapterQuery.ToString();
            // Results are keyed by endpoint Id, so callers can look endpoints up directly; an
            // empty dictionary, not null, is returned when nothing matches.
            Dictionary<string, CelloServiceEndpoint> adapterList = new Dictionary<string,CelloServiceEndpoint>();
            using ( IDataReader reader = database.ExecuteReader( cmd ) )
            {
                CelloServiceEndpoint adapterDetail = null;
                while ( reader.Read() )
                {
                    adapterDetail = GetServiceEndpointFromReader(reader);
                    // Dictionary.Add throws ArgumentException if two rows share an Id, so the
                    // result relies on Id being unique in the table.
                    adapterList.Add(adapterDetail.Id, adapterDetail);
                }
            }
            return adapterList;
        }

        /// <summary>
        /// Gets the service endpoint with the specified id.
        /// </summary>
        /// <param name="id">The service endpoint id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [SuppressMessage( "Microsoft.Security" , "CA2100:Review SQL queries for security vulnerabilities" )]
        public CelloServiceEndpoint GetServiceEndpointById( string id , string tenantId )
        {
            // Stays null when no row matches, and that null is what the caller receives.
            CelloServiceEndpoint endpoint = null;
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            StringBuilder adapterQuery = new StringBuilder("SELECT Id, Name, TenantId, Description,");
            adapterQuery.Append(" EndpointURL, SOAPAction, RPSTSEndpointURL, STSEndpointURL, MessageModifierEndpointURL, ServiceCertificate,");
            adapterQuery.Append(" ClientCertificate, CredentialType, SecurityKeyType, EstablishSecurityContext, NegotiateServiceCredential,");
            adapterQuery.Append(" UserName, Password, InputXML, OutputXML,");
            adapterQuery.Append(" ContentType, Encoding, RequestTimeout, RequestMethod, RequestParameters, HeaderParameters,");
            adapterQuery.Append(" CreatedBy, CreatedOn, UpdatedBy, UpdatedOn, Status");
            // Only active rows (Status=1) are found, so an endpoint saved with Status false cannot
            // be fetched by id here.
            adapterQuery.Append(" FROM ServiceEndpoints WHERE Status=1 AND Id=@Id ");

            // When no tenant is given the tenant filter is left out, and an endpoint with this id
            // is returned whatever its TenantId.
            if ( !string.IsNullOrEmpty( tenantId ) )
            {
                adapterQuery.Append( " AND TenantId=@TenantId" );
                DbHelper.AddParameter( "@TenantId" , tenantId , database , cmd );
            }
            DbHelper.AddParameter( "@Id" , id , database , cmd );
            cmd.CommandText = adapterQuery.ToString();
            using ( IDataReader reader = database.ExecuteReader( cmd ) )
            {
                // Only the first row is read; an Id lookup is expected to match at most one row.
                if ( reader.Read() )
                {
                    endpoint = GetServiceEndpointFromReader(reader);
                }
            }
            return endpoint;
        }

        /// <summary>
        /// Gets the details of the service end point that are matched with the specified end point name.
        /// </summary>
        /// <param name="name">Name of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        [SuppressMessage( "Microsoft.Security" , "CA2100:Review SQL queries for security vulnerabilities" )]
        public CelloServiceEndpoint GetServiceEndpointByName( string name , string tenantId )
        {
            // Stays null when no active endpoint has this exact name.
            CelloServiceEndpoint endpoint = null;
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            StringBuilder adapterQuery = new StringBuilder("SELECT Id, Name, TenantId, Description,");
            adapterQuery.Append(" EndpointURL, SOAPAction, RPSTSEndpointURL, STSEndpointURL, MessageModifierEndpointURL, ServiceCertificate,");
            adapterQuery.Append(" ClientCertificate, CredentialType, SecurityKeyType, EstablishSecurityContext, NegotiateServiceCredential,");
            adapterQuery.Append(" UserName, Password, InputXML, OutputXML,");
            adapterQuery.Append(" ContentType, Encoding, RequestTimeout, RequestMethod, RequestParameters, HeaderParameters,");
            adapterQuery.Append(" CreatedBy, CreatedOn, UpdatedBy, UpdatedOn, Status");
            // Exact equality, unlike the LIKE match in Search, so "Pay" does not find "Payroll".
            adapterQuery.Append(" FROM ServiceEndpoints WHERE Status=1 AND Name=@name ");

            // Without a tenant the lookup spans all tenants and global rows, and may return an
            // endpoint of any tenant with that name.
            if ( !string.IsNullOrEmpty( tenantId ) )
            {
                adapterQuery.Append( " AND TenantId=@TenantId" );
                DbHelper.AddParameter( "@TenantId" , tenantId , database , cmd );
            }
            DbHelper.AddParameter( "@name" , name , database , cmd );
            cmd.CommandText = adapterQuery.ToString();

            using ( IDataReader reader = database.ExecuteReader( cmd ) )
            {
                // If several rows share the name, only the first is used, and the query has no
                // ORDER BY to decide which one comes first.
                if ( reader.Read() )
                {
                    endpoint = GetServiceEndpointFromReader( reader );
                }
            }
            return endpoint;
        }

        /// <summary>
        /// Create adapater information and get the created id in return.
        /// </summary>
        /// <param name="serviceEndpoint">Service endpoint instance</param>
        /// <returns>Returns the created service endpoint id.</returns>
        [SuppressMessage( "Microsoft.Security" , "CA2100:Review SQL queries for security vulnerabilities" )]
        public string Create( CelloServiceEndpoint serviceEndpoint )
        {
            // The column list and the VALUES list must keep the same order, because INSERT pairs
            // them by position.
            StringBuilder qryInsert = new StringBuilder();
            qryInsert.Append("INSERT INTO ServiceEndpoints (Name, EndpointURL, TenantId, Description,");
            qryInsert.Append(" SOAPAction, STSEndpointURL, RPSTSEndpointURL, MessageModifierEndpointURL, ServiceCertificate,");
            qryInsert.Append(" ClientCertificate, CredentialType, SecurityKeyType, EstablishSecurityContext, NegotiateServiceCredential, UserName, Password,");
            qryInsert.Append(" ContentType, Encoding, RequestTimeout, RequestMethod, RequestParameters, HeaderParameters,");
            qryInsert.Append(" InputXML, OutputXML, CreatedBy, CreatedOn, Status)");
            // OUTPUT Inserted.Id returns the key the database generated for the new row as a
            // one-row result, which ExecuteScalar reads below.
            qryInsert.Append(" OUTPUT Inserted.Id");
            qryInsert.Append(" VALUES (@Name, @EndpointURL, @TenantId, @Description,");
            qryInsert.Append(" @SOAPAction, @STSEndpointURL, @RPSTSEndpointURL, @MessageModifierEndpointURL, @ServiceCertificate,");
            qryInsert.Append(" @ClientCertificate, @CredentialType, @SecurityKeyType, @EstablishSecurityContext, @NegotiateServiceCredential, @UserName, @Password,");
            qryInsert.Append(" @ContentType, @Encoding, @RequestTimeout, @RequestMethod, @RequestParameters, @HeaderParameters,");
            // CreatedOn comes from the database clock through GETDATE(), and Status is forced to
            // 1, so a new endpoint is always active regardless of serviceEndpoint.Status.
            qryInsert.Append(" @InputXML, @OutputXML, @CreatedBy, GETDATE(), 1)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandText = qryInsert.ToString();

            // Binds every column shared with Update, including @TenantId; only @CreatedBy is left
            // for this method to add.
            AddParams(serviceEndpoint, database, command);

            DbHelper.AddParameter( "@CreatedBy" , serviceEndpoint.CreatedBy , database , command );

            // ExecuteScalar takes the first column of the first row, which is the OUTPUT Id. It is
            // written back onto the passed-in instance, so the caller's object carries its new Id
            // after the call.
            serviceEndpoint.Id = database.ExecuteScalar(command).ToString();

            return serviceEndpoint.Id;
        }

        /// <summary>
        /// Update adapater information
        /// </summary>
        /// <param name="serviceEndpoint">Service endpoint instance</param>
        [SuppressMessage( "Microsoft.Security" , "CA2100:Review SQL queries for security vulnerabilities" )]
        public void Update( CelloServiceEndpoint serviceEndpoint )
        {
            // TenantId and the Created columns are not in the SET list, so an update never moves
            // an endpoint to another tenant or changes its creation details.
            StringBuilder qryUpdate = new StringBuilder();
            qryUpdate.Append("UPDATE ServiceEndpoints SET Name=@Name, EndpointURL=@EndpointURL, SOAPAction=@SOAPAction, Description=@Description,");
            qryUpdate.Append(" STSEndpointURL=@STSEndpointURL, MessageModifierEndpointURL=@MessageModifierEndpointURL, ServiceCertificate=@ServiceCertificate,");
            qryUpdate.Append(" ClientCertificate=@ClientCertificate, CredentialType=@CredentialType, SecurityKeyType=@SecurityKeyType,");
            qryUpdate.Append(" UserName=@UserName, Password=@Password,");
            qryUpdate.Append(" RPSTSEndpointURL=@RPSTSEndpointURL, EstablishSecurityContext=@EstablishSecurityContext, NegotiateServiceCredential=@NegotiateServiceCredential,");
            qryUpdate.Append(" ContentType=@ContentType, Encoding=@Encoding, RequestTimeout=@RequestTimeout, RequestMethod=@RequestMethod, RequestParameters=@RequestParameters, HeaderParameters=@HeaderParameters,");
            // Unlike Create, Status is taken from the object, so an update with Status false makes
            // the endpoint invisible to all three read methods.
            qryUpdate.Append(" InputXML=@InputXML, OutputXML=@OutputXML, UpdatedBy=@UpdatedBy, UpdatedOn=GETDATE(), Status=@Status ");
            // @TenantId is bound inside AddParams from serviceEndpoint.TenantId, so the row is
            // matched only when both the id and the object's own tenant agree.
            qryUpdate.Append(" WHERE Id=@Id AND TenantId=@TenantId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = qryUpdate.ToString();

            // AddParams also binds @TenantId, which this query uses only in its WHERE clause.
            AddParams(serviceEndpoint, database, command);

            DbHelper.AddParameter( "@Id" , serviceEndpoint.Id , database , command );
            DbHelper.AddParameter( "@UpdatedBy" , serviceEndpoint.UpdatedBy , database , command );
            // These three parameters are used only by the UPDATE text and are not bound by
            // AddParams.
            DbHelper.AddParameter( "@Status" , serviceEndpoint.Status , database , command );

            // The affected row count is discarded, so an id or tenant that matches nothing
            // finishes silently.
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Delete the Service Endpoint information with the specified id.
        /// </summary>
        /// <param name="id">Service Endpoint id</param>
        /// <param name="tenantId">The Tenant id</param>
        public void Delete( string id , string tenantId )
        {
            // Physically removes the row instead of clearing Status, unlike the Status=1 filter
            // that the reads use to hide rows.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            // Both id and tenant must match, so one tenant cannot delete another tenant's endpoint
            // by id.
            cmd.CommandText = "DELETE FROM ServiceEndpoints WHERE Id=@Id AND TenantId = @TenantId";

            DbHelper.AddParameter( "@Id" , id , database , cmd );
            DbHelper.AddParameter( "@TenantId" , tenantId , database , cmd );

            // No error is raised when nothing is deleted; the row count is ignored.
            database.ExecuteNonQuery( cmd );
        }

        /// <summary>
        /// Check for duplicate adapter name, return true if adapter name already exists
        /// </summary>
        /// <param name="id">The service endpoint id</param>
        /// <param name="name">Name of the service endpoint</param>
        /// <param name="tenantId">The Tenant id</param>
        [SuppressMessage( "Microsoft.Security" , "CA2100:Review SQL queries for security vulnerabilities" )]
        public bool CheckDuplicateServiceEndpointName( string id , string name , string tenantId )
        {
            // Returns true when the name is already taken by another endpoint in the same tenant
            // scope, so callers can reject a duplicate before Create or Update.
            StringBuilder query = new StringBuilder();

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            // There is no Status filter here, so inactive endpoints still reserve their names.
            query.Append( "SELECT COUNT(Id) FROM ServiceEndpoints WHERE Name=@Name " );

            // When editing, the endpoint's own row is excluded so that keeping its current name
            // does not count as a duplicate; when creating, id is empty and every row counts.
            if ( !String.IsNullOrEmpty( id ) )
            {
                query.Append( " AND Id != @Id " );
                DbHelper.AddParameter( "@Id" , id , database , cmd );
            }

            if ( !string.IsNullOrEmpty( tenantId ) )
            {
                // A tenant's name clashes with its own endpoints and with global ones (TenantId
                // NULL). For example, tenant T1 saving "Billing" while a global "Billing" exists
                // gives a count of 1 and returns true.
                query.Append( " AND (TenantId=@TenantId OR TenantId IS NULL)" );
                DbHelper.AddParameter( "@TenantId" , tenantId , database , cmd );
            }
            else
            {
                // With no tenant, only global endpoints are checked, so a name used by a specific
                // tenant does not block a global endpoint.
                query.Append(" AND TenantId IS NULL");
            }
            DbHelper.AddParameter( "@Name" , name , database , cmd );
            cmd.CommandText = query.ToString();
            // COUNT(Id) comes back as a single scalar; any count above zero means the name is
            // taken.
            return Convert.ToInt32( database.ExecuteScalar( cmd ) , CultureInfo.InvariantCulture ) > 0;
        }

        #endregion

        #region Private function        

        /// <summary>
        /// Adds the params to DbCommand
        /// </summary>
        /// <param name="serviceEndpoint">The service ennpoint.</param>
        /// <param name="database">The database.</param>
        /// <param name="cmd">The command.</param>
        private static void AddParams( CelloServiceEndpoint serviceEndpoint , Database database , DbCommand cmd )
        {
            // Binds the parameters shared by the INSERT and UPDATE texts; callers add only the
            // extra ones their query needs, such as @CreatedBy, @Id, @UpdatedBy and @Status.
            DbHelper.AddParameter( "@Name" , serviceEndpoint.Name , database , cmd );
            // TenantId may be null for a global endpoint, so it goes through the nullable variant
            // of the helper.
            DbHelper.AddNullableParameter( "@TenantId" , serviceEndpoint.TenantId , database , cmd );
            DbHelper.AddParameter( "@EndpointURL" , serviceEndpoint.EndpointAddress , database , cmd );
            DbHelper.AddNullableParameter( "@Description" , serviceEndpoint.Description , database , cmd );
            
            // Every SOAP parameter is bound in both branches, because the SQL text names them all
            // whether or not the endpoint has SOAP settings.
            SoapMetadata soapMetadata = serviceEndpoint.SoapMetadata;
            // No SOAP settings means every SOAP column is stored as NULL, and on read SoapMetadata
            // stays null because SOAPAction is empty.
            if (soapMetadata == null)
            {
                DbHelper.AddNullableParameter( "@SOAPAction" , DBNull.Value , database , cmd );
                DbHelper.AddNullableParameter( "@STSEndpointURL" , DBNull.Value , database , cmd );
                DbHelper.AddNullableParameter( "@RPSTSEndpointURL" , DBNull.Value , database , cmd );
                DbHelper.AddNullableParameter( "@MessageModifierEndpointURL", DBNull.Value, database, cmd );
                DbHelper.AddNullableParameter("@ServiceCertificate", DBNull.Value, database, cmd );
                DbHelper.AddNullableParameter("@ClientCertificate", DBNull.Value, database, cmd );
                // These four are passed DBNull.Value directly through AddParameter, while the
                // string columns above use AddNullableParameter.
                DbHelper.AddParameter("@CredentialType", DBNull.Value, database, cmd);
                DbHelper.AddParameter("@SecurityKeyType", DBNull.Value, database, cmd);
                DbHelper.AddNullableParameter("@UserName", DBNull.Value, database, cmd );
                DbHelper.AddNullableParameter("@Password", DBNull.Value, database, cmd );
                DbHelper.AddParameter("@EstablishSecurityContext", DBNull.Value, database, cmd );
                DbHelper.AddParameter("@NegotiateServiceCredential", DBNull.Value, database, cmd );
            }
            else
            {
                DbHelper.AddNullableParameter("@SOAPAction", soapMetadata.SoapAction, database, cmd);
                DbHelper.AddNullableParameter("@STSEndpointURL", soapMetadata.StsEndpointAddress, database, cmd);
                DbHelper.AddNullableParameter("@RPSTSEndpointURL", soapMetadata.RealmAddress, database, cmd);
                DbHelper.AddNullableParameter("@MessageModifierEndpointURL", soapMetadata.MessageModifierAddress, database, cmd);
                DbHelper.AddNullableParameter("@ServiceCertificate", soapMetadata.ServiceCertificate, database, cmd);
                DbHelper.AddNullableParameter("@ClientCertificate", soapMetadata.ClientCertificate, database, cmd);
                // Enum values are stored by name through ToString and turned back with ToEnum when
                // read.
                DbHelper.AddParameter("@CredentialType", soapMetadata.CredentialType.ToString(), database, cmd);
                DbHelper.AddParameter("@SecurityKeyType", soapMetadata.SecurityKeyType.ToString(), database, cmd);
                DbHelper.AddNullableParameter("@UserName", soapMetadata.UserName, database, cmd);
                DbHelper.AddNullableParameter("@Password", soapMetadata.Password, database, cmd);
                DbHelper.AddParameter("@EstablishSecurityContext", soapMetadata.EstablishSecurityContext, database, cmd);
                DbHelper.AddParameter("@NegotiateServiceCredential", soapMetadata.NegotiateServiceCredential, database, cmd);
            }

            // REST settings follow the same pattern: every REST parameter is bound in both
            // branches so the query text never refers to an unbound name.
            RestMetadata restMetadata = serviceEndpoint.RestMetadata;
            if (restMetadata == null)
            {
                DbHelper.AddParameter("@RequestMethod", DBNull.Value, database, cmd);
                DbHelper.AddParameter("@Encoding", DBNull.Value, database, cmd);
                DbHelper.AddParameter("@ContentType", DBNull.Value, database, cmd);
                DbHelper.AddParameter("@RequestTimeout", DBNull.Value, database, cmd);
                DbHelper.AddParameter("@RequestParameters", DBNull.Value, database, cmd);
                DbHelper.AddParameter("@HeaderParameters", DBNull.Value, database, cmd);
            }
            else
            {
                // RequestMethod is stored as the enum's name and parsed back with
                // ToEnum<HttpRequestMethod> on read.
                DbHelper.AddParameter("@RequestMethod", restMetadata.RequestMethod.ToString(), database, cmd);
                DbHelper.AddParameter("@Encoding", restMetadata.Encoding, database, cmd);
                DbHelper.AddParameter("@ContentType", restMetadata.ContentType, database, cmd);
                DbHelper.AddParameter("@RequestTimeout", restMetadata.RequestTimeout, database, cmd);
                // The request and header dictionaries are stored as XML text and rebuilt with
                // DeserializeToObject on read, so the two serializations must stay compatible.
                DbHelper.AddParameter("@RequestParameters", restMetadata.RequestParameters.SerializeToXml(), database, cmd);
                DbHelper.AddParameter("@HeaderParameters", restMetadata.HeaderParameters.SerializeToXml(), database, cmd);
            }
            // InputXml and OutputXml are written whether or not SOAP or REST settings exist.
            DbHelper.AddNullableParameter( "@InputXML" , serviceEndpoint.InputXml , database , cmd );
            DbHelper.AddNullableParameter( "@OutputXML" , serviceEndpoint.OutputXml , database , cmd );
        }

        /// <summary>
        /// Gets the ServiceEndpoint object from data reader.
        /// </summary>
        /// <param name="reader">The data reader</param>
        /// <returns>The returns the ServiceEndpoint object</returns>
        private static CelloServiceEndpoint GetServiceEndpointFromReader( IDataReader reader )
        {
            // Maps one row of the shared SELECT list onto a new endpoint; the column names here
            // must match that list and the names written by AddParams.
            CelloServiceEndpoint serviceEndpoint = new CelloServiceEndpoint
            {
                Id = reader[ "Id" ].ToString(),
                TenantId = DbHelper.ToNullableString( reader , "TenantId" ),
                Name = reader[ "Name" ].ToString(),
                Description = DbHelper.ToNullableString( reader , "Description" ),
                InputXml = DbHelper.ToNullableString( reader , "InputXML" ),
                OutputXml = DbHelper.ToNullableString( reader , "OutputXML" ),
                EndpointAddress = reader[ "EndpointURL" ].ToString(),
                CreatedBy = reader[ "CreatedBy" ].ToString(),
                CreatedOn = DbHelper.ToDateTime( reader , "CreatedOn" ),
                UpdatedBy = DbHelper.ToNullableString( reader , "UpdatedBy" ),
                UpdatedOn = DbHelper.ToDateTime( reader , "UpdatedOn" ),
                Status = DbHelper.ToBool( reader , "Status" ) };

            // A non-empty SOAPAction is the only sign that SOAP settings exist; an endpoint saved
            // with SoapMetadata but an empty SoapAction comes back with SoapMetadata null.
            if (!String.IsNullOrEmpty(DbHelper.ToNullableString(reader, "SOAPAction")))
            {
                serviceEndpoint.SoapMetadata = new SoapMetadata
                {
                    SoapAction = DbHelper.ToNullableString(reader, "SOAPAction"),
                    StsEndpointAddress = DbHelper.ToNullableString(reader, "STSEndpointURL"),
                    RealmAddress = DbHelper.ToNullableString(reader, "RPSTSEndpointURL"),
                    MessageModifierAddress = DbHelper.ToNullableString(reader, "MessageModifierEndpointURL"),
                    ServiceCertificate = DbHelper.ToNullableString(reader, "ServiceCertificate"),
                    ClientCertificate = DbHelper.ToNullableString(reader, "ClientCertificate"),
                    CredentialType = DbHelper.ToEnum<CredentialType>(reader, "CredentialType"),
                    SecurityKeyType = DbHelper.ToEnum<SecurityKeyType>(reader, "SecurityKeyType"),
                    UserName = DbHelper.ToNullableString(reader, "UserName"),
                    Password = DbHelper.ToNullableString(reader, "Password"),
                    EstablishSecurityContext = DbHelper.ToBool(reader, "EstablishSecurityContext"),
                    NegotiateServiceCredential = DbHelper.ToBool(reader, "NegotiateServiceCredential"),
                };
            }

            // ContentType plays the same marker role for REST settings: without it RestMetadata
            // stays null even if other REST columns hold values.
            if (!String.IsNullOrEmpty(DbHelper.ToNullableString(reader, "ContentType")))
            {
                serviceEndpoint.RestMetadata = new RestMetadata
                {
                    ContentType = DbHelper.ToNullableString(reader, "ContentType"),
                    Encoding = DbHelper.ToNullableString(reader, "Encoding"),
                    RequestTimeout = DbHelper.ToInt(reader, "RequestTimeout"),
                    RequestMethod = DbHelper.ToEnum<HttpRequestMethod>(reader, "RequestMethod"),
                    RequestParameters = DbHelper.ToNullableString(reader, "RequestParameters").DeserializeToObject<Dictionary<string, string>>(),
                    HeaderParameters = DbHelper.ToNullableString(reader, "HeaderParameters").DeserializeToObject<Dictionary<string, string>>(),
                };
            }

            // An endpoint can come back with SOAP settings, REST settings, both or neither,
            // depending on which marker columns are filled.
            return serviceEndpoint;
        }

        /// <summary>
        /// Returns the connection string name to be used for the services.
        /// </summary>
        private static string GetConnectionStringName()
        {
            // A fixed name handed to CelloDbFactory on every call; all methods of this class use
            // the same database.
            return "NorbeVexConnectionString";
        }

        #endregion
    }
}
