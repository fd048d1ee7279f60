// Stand-in for SQL Server Management Objects' Microsoft.SqlServer.Management.Smo: a server, its databases and their
// tables, columns, schemas and users, read from the catalog views over a System.Data.SqlClient connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            this.ConnectionContext = serverConnection;
            this.Databases = new DatabaseCollection(this);
        }

        public ServerConnection ConnectionContext { get; private set; }

        public string Name
        {
            get { return this.ConnectionContext.ServerInstance; }
        }

        public DatabaseCollection Databases { get; private set; }

        internal Urn Urn
        {
            get { return new Urn(Urn.Step("Server", this.Name)); }
        }

        /// <summary>Which properties to load with a collection; this stand-in always loads all it has.</summary>
        public void SetDefaultInitFields(Type typeObject, bool allFields)
        {
        }
    }

    /// <summary>A collection of named server objects, compared without regard to case as SQL Server's default collation does.</summary>
    public abstract class SmoCollectionBase<T> : IEnumerable<T> where T : NamedSmoObject
    {
        private List<T> items;

        public int Count
        {
            get { return this.Items.Count; }
        }

        public T this[int index]
        {
            get { return this.Items[index]; }
        }

        public T this[string name]
        {
            get { return this.Items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private List<T> Items
        {
            get { return this.items ?? (this.items = this.Load()); }
        }

        protected abstract List<T> Load();
    }

    public abstract class NamedSmoObject
    {
        public string Name { get; protected set; }

        public bool IsSystemObject { get; protected set; }

        public Urn Urn { get; protected set; }
    }

    public class DatabaseCollection
    {
        private readonly Server server;

        internal DatabaseCollection(Server server)
        {
            this.server = server;
        }

        public bool Contains(string name)
        {
            bool owned;
            using (var command = new SqlCommand("SELECT DB_ID(@name)", this.server.ConnectionContext.OpenConnection(null, out owned)))
            {
                command.Parameters.AddWithValue("@name", name);
                object id = command.ExecuteScalar();
                return id != null && !(id is DBNull);
            }
        }

        /// <summary>
        /// Each lookup queries the server and builds a new Database whose collections are unread,
        /// so two lookups give two objects; SMO hands out one cached object per name.
        /// </summary>
        public Database this[string name]
        {
            get { return this.Contains(name) ? new Database(this.server, name) : null; }
        }
    }

    public class Database : NamedSmoObject
    {
        public Database(Server server, string name)
        {
            this.Parent = server;
            this.Name = name;
            this.Urn = new Urn(server.Urn.Value + "/" + Urn.Step("Database", name));
            this.Refresh();
        }

        public Server Parent { get; private set; }

        public TableCollection Tables { get; private set; }

        public SchemaCollection Schemas { get; private set; }

        public UserCollection Users { get; private set; }

        public void Create()
        {
            this.Parent.ConnectionContext.ExecuteNonQuery("CREATE DATABASE [" + this.Name.Replace("]", "]]") + "]");
        }

        public void ExecuteNonQuery(string sqlCommand)
        {
            this.WithConnection(connection => ServerConnection.ExecuteBatches(connection, sqlCommand));
        }

        /// <summary>Drops what was read, so the collections are read again on next use.</summary>
        public void Refresh()
        {
            this.Tables = new TableCollection(this);
            this.Schemas = new SchemaCollection(this);
            this.Users = new UserCollection(this);
        }

        internal TResult WithConnection<TResult>(Func<SqlConnection, TResult> work)
        {
            bool owned;
            SqlConnection connection = this.Parent.ConnectionContext.OpenConnection(this.Name, out owned);
            try
            {
                return work(connection);
            }
            finally
            {
                if (owned)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>The rows of a query on this database, each as its values.</summary>
        internal List<object[]> Query(string sql, params SqlParameter[] parameters)
        {
            return this.WithConnection(connection =>
            {
                var rows = new List<object[]>();
                using (var command = new SqlCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var values = new object[reader.FieldCount];
                            reader.GetValues(values);
                            rows.Add(values);
                        }
                    }
                }

                return rows;
            });
        }

        /// <summary>
        /// Decides by name alone, so any user schema or user whose name starts with db_ counts as a
        /// system object here, unlike SMO, which does not go by the name.
        /// </summary>
        internal static bool IsSystemPrincipal(string name)
        {
            return new[] { "dbo", "guest", "sys", "INFORMATION_SCHEMA" }.Contains(name, StringComparer.OrdinalIgnoreCase) || name.StartsWith("db_", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The name indexer ignores schemas and gives the first match in schema order, and there is no
    /// name-and-schema indexer; SMO's name indexer looks only in the default schema.
    /// </summary>
    public class TableCollection : SmoCollectionBase<Table>
    {
        private readonly Database database;

        internal TableCollection(Database database)
        {
            this.database = database;
        }

        protected override List<Table> Load()
        {
            // All columns are read in one query and handed to their tables.
            var columns = this.database.Query("SELECT TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, DATA_TYPE, IS_NULLABLE FROM INFORMATION_SCHEMA.COLUMNS ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION");
            return this.database.Query("SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_SCHEMA, TABLE_NAME")
                .Select(t => new Table(this.database, (string)t[1], (string)t[0], columns.Where(c => (string)c[0] == (string)t[0] && (string)c[1] == (string)t[1])))
                .ToList();
        }
    }

    public class TableViewBase : NamedSmoObject
    {
        public string Schema { get; protected set; }

        public ColumnCollection Columns { get; protected set; }
    }

    public class TableViewTableTypeBase : TableViewBase
    {
    }

    public class Table : TableViewTableTypeBase
    {
        internal Table(Database database, string name, string schema, IEnumerable<object[]> columns)
        {
            this.Name = name;
            this.Schema = schema;
            this.Parent = database;
            this.IsSystemObject = schema == "sys" || name == "sysdiagrams";
            this.Urn = new Urn(database.Urn.Value + "/" + Urn.Step("Table", name, schema));
            // Column types carry only the type name: length, precision and scale are not read,
            // unlike SMO's DataType, which holds them.
            this.Columns = new ColumnCollection(columns.Select(c => new Column(this, (string)c[2], DataType.FromName((string)c[3]), "YES".Equals(c[4]))).ToList());
        }

        public Database Parent { get; private set; }
    }

    public class ColumnCollection : SmoCollectionBase<Column>
    {
        private readonly List<Column> columns;

        internal ColumnCollection(List<Column> columns)
        {
            this.columns = columns;
        }

        protected override List<Column> Load()
        {
            return this.columns;
        }
    }

    public class Column : NamedSmoObject
    {
        internal Column(Table table, string name, DataType dataType, bool nullable)
        {
            this.Name = name;
            this.DataType = dataType;
            this.Nullable = nullable;
            this.Urn = new Urn(table.Urn.Value + "/" + Urn.Step("Column", name));
        }

        public DataType DataType { get; private set; }

        public bool Nullable { get; private set; }
    }

    public class SchemaCollection : SmoCollectionBase<Schema>
    {
        private readonly Database database;

        internal SchemaCollection(Database database)
        {
            this.database = database;
        }

        /// <summary>The schemas that hold tables.</summary>
        protected override List<Schema> Load()
        {
            // A schema holding no table is therefore missing, while SMO lists every schema of the
            // database, system ones included.
            return this.database.Query("SELECT DISTINCT TABLE_SCHEMA FROM INFORMATION_SCHEMA.TABLES")
                .Select(s => new Schema(this.database, (string)s[0]))
                .ToList();
        }
    }

    public class Schema : NamedSmoObject
    {
        internal Schema(Database database, string name)
        {
            this.Name = name;
            this.IsSystemObject = Database.IsSystemPrincipal(name);
            this.Urn = new Urn(database.Urn.Value + "/" + Urn.Step("Schema", name));
        }
    }

    public class UserCollection : SmoCollectionBase<User>
    {
        private readonly Database database;

        internal UserCollection(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// The SQL, Windows and group users of the database with their logins. A server without the catalog views of
        /// principals (the SQL Server stand-in of stubs/SqlServer) has no users.
        /// </summary>
        protected override List<User> Load()
        {
            try
            {
                return this.database.Query("SELECT dp.name, sp.name FROM sys.database_principals dp LEFT JOIN sys.server_principals sp ON sp.sid = dp.sid WHERE dp.type IN ('S', 'U', 'G')")
                    .Select(u => new User(this.database, (string)u[0], u[1] as string))
                    .ToList();
            }
            catch (SqlException)
            {
                return new List<User>();
            }
        }
    }

    public class User : NamedSmoObject
    {
        internal User(Database database, string name, string login)
        {
            this.Name = name;
            this.Login = login;
            this.IsSystemObject = Database.IsSystemPrincipal(name);
            this.Urn = new Urn(database.Urn.Value + "/" + Urn.Step("User", name));
        }

        public string Login { get; private set; }
    }
}
