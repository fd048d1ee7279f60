// Stand-in for SQL Server: runs T-SQL batches on SQLite (Mono.Data.Sqlite). The control flow
// (IF/ELSE, BEGIN/END, WHILE, TRY/CATCH, DECLARE, SET, SELECT @v = ..., transactions) runs here;
// each query or data statement is rewritten by TSql and executed by SQLite, and its rows, row
// counts and errors go back to the client as SQL Server would send them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public interface IResultSink
    {
        void Result(ResultSet set);

        void Done(byte command, long count, bool hasCount);

        void EnvChange(byte type, byte[] newValue, byte[] oldValue);
    }

    public sealed class ResultSet
    {
        public string[] Names;
        public string[] DeclaredTypes;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>The rows of a table-valued parameter and the name of its table type.</summary>
    public sealed class TableValue
    {
        public string TypeName;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>An error the client receives as a SQL Server error with this number.</summary>
    public sealed class SqlFault : Exception
    {
        public SqlFault(int number, string message) : base(message)
        {
            this.Number = number;
        }

        public int Number { get; private set; }
    }

    public sealed class SqlEngine : IDisposable
    {
        private static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "IF", "BEGIN", "COMMIT", "ROLLBACK", "SAVE", "RETURN", "PRINT", "EXEC", "EXECUTE",
            "WHILE", "MERGE", "CREATE", "DROP", "ALTER", "TRUNCATE", "RAISERROR", "THROW", "BREAK", "CONTINUE", "USE",
        };

        /// <summary>Set by the environment variable SQLSERVER_TRACE: every batch is written to stderr.</summary>
        private static readonly bool Trace = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SQLSERVER_TRACE"));

        private readonly SqliteConnection connection;
        private readonly int spid;
        private readonly List<string> savepoints = new List<string>();
        private Dictionary<string, object> variables = new Dictionary<string, object>();
        private IResultSink sink;
        private bool noCount;
        private int tranCount;
        private long rowCount;
        private long transactionId;
        private SqlFault lastError;
        private bool formatOnly;
        private string batch;
        private readonly HashSet<string> tableVariables = new HashSet<string>();
        private string bulkTable;
        private List<string> bulkColumns;

        static SqlEngine()
        {
            SqlFunctions.Register();
        }

        public SqlEngine(string databaseFile, int spid)
        {
            this.spid = spid;
            this.connection = new SqliteConnection("Data Source=" + databaseFile + ";Version=3;");
            this.connection.Open();
            this.Raw("PRAGMA foreign_keys = ON");
            this.Raw("PRAGMA busy_timeout = 10000");
        }

        /// <summary>Creates a fresh database file and runs the T-SQL files of a folder in it (batches split at GO).</summary>
        public static void CreateDatabase(string databaseFile, string schemaFolder)
        {
            foreach (var suffix in new[] { string.Empty, "-wal", "-shm", "-journal" })
            {
                File.Delete(databaseFile + suffix);
            }

            using (var engine = new SqlEngine(databaseFile, 1))
            {
                engine.Raw("PRAGMA journal_mode = WAL");
                engine.Raw("CREATE TABLE __procedures (name TEXT COLLATE NOCASE PRIMARY KEY, parameters TEXT, body TEXT)");
                engine.Raw("CREATE TABLE __types (name TEXT COLLATE NOCASE PRIMARY KEY, columns TEXT)");
                engine.Raw("CREATE VIEW INFORMATION_SCHEMA_TABLES AS SELECT 'NorbeVex' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE 'INFORMATION_SCHEMA%' AND name NOT LIKE 'sys!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!'");
                engine.Raw("CREATE VIEW INFORMATION_SCHEMA_COLUMNS AS SELECT 'NorbeVex' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE p.\"notnull\" WHEN 1 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, lower(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END) AS DATA_TYPE FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%'");
                if (schemaFolder == null || !Directory.Exists(schemaFolder))
                {
                    return;
                }

                foreach (var file in Directory.GetFiles(schemaFolder, "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                {
                    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        try
                        {
                            engine.Execute(batch, new Dictionary<string, object>(), new LastResultSink());
                        }
                        catch (SqlFault fault)
                        {
                            throw new InvalidOperationException(Path.GetFileName(file) + ": " + fault.Message, fault);
                        }
                    }
                }

                // The keys of the loaded schema: each table's primary key (PK_table) and foreign keys (FK_table_n, referring to
                // PK_referenced), kept as tables, as the query builder joins them five times.
                const string Tables = "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%' AND m.name NOT LIKE '!_!_%' ESCAPE '!' AND m.name NOT LIKE 'INFORMATION!_SCHEMA%' ESCAPE '!'";
                const string Keys = "FROM sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%'";
                engine.Raw("CREATE TABLE INFORMATION_SCHEMA_TABLE_CONSTRAINTS AS SELECT DISTINCT 'NorbeVex' AS CONSTRAINT_CATALOG, 'dbo' AS CONSTRAINT_SCHEMA, 'PK_' || m.name AS CONSTRAINT_NAME, 'NorbeVex' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name AS TABLE_NAME, 'PRIMARY KEY' AS CONSTRAINT_TYPE " + Tables + " AND p.pk > 0"
                    + " UNION ALL SELECT 'NorbeVex', 'dbo', 'FK_' || m.name || '_' || f.id, 'NorbeVex', 'dbo', m.name, 'FOREIGN KEY' " + Keys + " AND f.seq = 0");
                engine.Raw("CREATE TABLE INFORMATION_SCHEMA_KEY_COLUMN_USAGE AS SELECT 'NorbeVex' AS CONSTRAINT_CATALOG, 'dbo' AS CONSTRAINT_SCHEMA, 'PK_' || m.name AS CONSTRAINT_NAME, 'NorbeVex' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.pk AS ORDINAL_POSITION " + Tables + " AND p.pk > 0"
                    + " UNION ALL SELECT 'NorbeVex', 'dbo', 'FK_' || m.name || '_' || f.id, 'NorbeVex', 'dbo', m.name, f.\"from\", f.seq + 1 " + Keys);
                engine.Raw("CREATE TABLE INFORMATION_SCHEMA_REFERENTIAL_CONSTRAINTS AS SELECT 'NorbeVex' AS CONSTRAINT_CATALOG, 'dbo' AS CONSTRAINT_SCHEMA, 'FK_' || m.name || '_' || f.id AS CONSTRAINT_NAME, 'NorbeVex' AS UNIQUE_CONSTRAINT_CATALOG, 'dbo' AS UNIQUE_CONSTRAINT_SCHEMA, 'PK_' || f.\"table\" AS UNIQUE_CONSTRAINT_NAME, 'SIMPLE' AS MATCH_OPTION, f.on_update AS UPDATE_RULE, f.on_delete AS DELETE_RULE " + Keys + " AND f.seq = 0");
                engine.Raw("CREATE VIEW sys_all_columns AS SELECT m.rowid AS object_id, p.name AS name, p.cid + 1 AS column_id " + Tables);
            }
        }

        /// <summary>Runs a batch; returns the variables as they stand at its end (for output parameters).</summary>
        public Dictionary<string, object> Execute(string sql, Dictionary<string, object> parameters, IResultSink resultSink)
        {
            this.sink = resultSink;
            if (Trace && this.spid > 1)
            {
                Console.Error.WriteLine("[" + this.spid + "] " + sql + (parameters.Count > 0 ? " -- " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) : string.Empty));
            }

            this.variables = new Dictionary<string, object>();
            foreach (var p in parameters)
            {
                this.variables[(p.Key.StartsWith("@", StringComparison.Ordinal) ? p.Key : "@" + p.Key).ToLowerInvariant()] = ToSqlite(p.Value);
            }

            foreach (var name in this.tableVariables)
            {
                this.Raw("DROP TABLE IF EXISTS temp.\"" + name + "\"");
            }

            this.tableVariables.Clear();
            this.batch = sql;
            foreach (var table in parameters.Where(p => p.Value is TableValue).ToList())
            {
                this.variables.Remove(table.Key.ToLowerInvariant());
                this.CreateTableParameter(table.Key.ToLowerInvariant(), (TableValue)table.Value);
            }

            var tokens = TSql.Tokenize(sql);
            int position = 0;
            var statements = new List<Statement>();
            while (true)
            {
                var statement = this.Parse(tokens, ref position);
                if (statement == null) break;
                statements.Add(statement);
            }

            // Any SqlFault leaves this loop and ends the whole batch, and the later statements
            // never run. In SQL Server, a statement-level error outside TRY, such as a constraint
            // violation (2627, 547, 515), stops only that statement.
            try
            {
                foreach (var statement in statements)
                {
                    this.Run(statement);
                }
            }
            catch (Signal signal)
            {
                // The value of RETURN n is dropped and no return status reaches the client, unlike
                // SQL Server, which sends one for a procedure call.
                if (signal.Kind != "RETURN") throw new SqlFault(50000, signal.Kind + " outside a loop.");
            }

            return this.variables;
        }

        /// <summary>Inserts the rows of a bulk load into the table and columns of the INSERT BULK before it.</summary>
        public long BulkInsert(List<object[]> rows)
        {
            if (this.bulkTable == null) throw new SqlFault(4804, "A bulk load arrived without an INSERT BULK statement.");
            var sql = "INSERT INTO \"" + this.bulkTable + "\" (" + string.Join(", ", this.bulkColumns.Select(c => "\"" + c + "\"")) + ") VALUES (" + string.Join(", ", this.bulkColumns.Select((c, i) => "@p" + i)) + ")";
            this.bulkTable = null;
            // Each row is its own INSERT, which SQLite commits at once outside a transaction, so a
            // failing row leaves the earlier rows stored. In SQL Server the INSERT BULK statement
            // succeeds or fails as a whole.
            foreach (var row in rows)
            {
                using (var command = new SqliteCommand(sql, this.connection))
                {
                    for (int i = 0; i < row.Length; i++) command.Parameters.Add(new SqliteParameter("@p" + i, ToSqlite(row[i]) ?? DBNull.Value));
                    try { command.ExecuteNonQuery(); }
                    catch (SqliteException ex) { throw Map(ex, sql); }
                }
            }

            return rows.Count;
        }

        /// <summary>Runs a procedure created by CREATE PROCEDURE with the arguments given by name; the defaults fill the rest.</summary>
        public Dictionary<string, object> ExecuteProcedure(string name, Dictionary<string, object> arguments, IResultSink resultSink)
        {
            string parameters = null, body = null;
            using (var command = new SqliteCommand("SELECT parameters, body FROM __procedures WHERE name = @name", this.connection))
            {
                command.Parameters.Add(new SqliteParameter("@name", TSql.Tokenize(name).Last(x => x.IsName).Text));
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        parameters = reader.GetString(0);
                        body = reader.GetString(1);
                    }
                }
            }

            if (body == null) throw new SqlFault(2812, "Could not find stored procedure '" + name + "'.");
            var values = new Dictionary<string, object>(arguments, StringComparer.OrdinalIgnoreCase);
            var declared = TSql.Tokenize(parameters);
            if (declared.Count > 0 && declared[0].IsOp("(")) declared = declared.Skip(1).Take(declared.Count - 2).ToList();
            foreach (var item in TSql.SplitCommas(declared, 0, declared.Count).Where(i => i.Count > 0))
            {
                int equals = item.FindIndex(x => x.IsOp("="));
                if (!values.ContainsKey(item[0].Text))
                {
                    // A declared parameter that the call leaves out and that has no default gets
                    // NULL here; SQL Server fails the call with error 201.
                    var expression = equals < 0 ? new List<Token> { new Token(TokenKind.Word, "NULL") } : item.Skip(equals + 1).TakeWhile(x => !x.Is("OUTPUT") && !x.Is("OUT") && !x.Is("READONLY")).ToList();
                    this.sink = resultSink;
                    values[item[0].Text] = this.Scalar(expression);
                }
            }

            return this.Execute(body, values, resultSink);
        }

        private void CreateTableParameter(string name, TableValue table)
        {
            string columns = null;
            using (var command = new SqliteCommand("SELECT columns FROM __types WHERE name = @name", this.connection))
            {
                command.Parameters.Add(new SqliteParameter("@name", table.TypeName));
                columns = command.ExecuteScalar() as string;
            }

            if (columns == null) throw new SqlFault(2715, "Column, parameter, or variable: cannot find data type " + table.TypeName + ".");
            this.tableVariables.Add(name);
            this.Raw("DROP TABLE IF EXISTS temp.\"" + name + "\"");
            var create = TSql.Tokenize("CREATE TEMP TABLE x " + columns);
            create[3] = new Token(TokenKind.Quoted, name);
            this.Query(create, new LastResultSink());
            int count = TSql.SplitCommas(create, 5, create.Count - 1).Count;
            foreach (var row in table.Rows)
            {
                using (var command = new SqliteCommand("INSERT INTO temp.\"" + name + "\" VALUES (" + string.Join(", ", Enumerable.Range(0, count).Select(i => "@p" + i)) + ")", this.connection))
                {
                    for (int i = 0; i < count; i++) command.Parameters.Add(new SqliteParameter("@p" + i, i < row.Length ? ToSqlite(row[i]) ?? DBNull.Value : DBNull.Value));
                    command.ExecuteNonQuery();
                }
            }
        }

        public void BeginTransaction(IResultSink resultSink)
        {
            if (this.tranCount++ == 0)
            {
                // BEGIN IMMEDIATE takes SQLite's write lock on the whole database. Another
                // session's transaction or write then waits up to the 10-second busy_timeout and
                // fails as 1205 through Map, where SQL Server locks only what it touches.
                this.Raw("BEGIN IMMEDIATE");
                this.transactionId++;
                resultSink.EnvChange(8, BitConverter.GetBytes(this.transactionId + ((long)this.spid << 32)), new byte[0]);
            }
        }

        public void CommitTransaction(IResultSink resultSink)
        {
            if (this.tranCount == 0)
            {
                throw new SqlFault(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            }

            if (--this.tranCount == 0)
            {
                this.savepoints.Clear();
                this.Raw("COMMIT");
                resultSink.EnvChange(9, new byte[0], BitConverter.GetBytes(this.transactionId + ((long)this.spid << 32)));
            }
        }

        public void RollbackTransaction(string name, IResultSink resultSink)
        {
            // A name that is not a savepoint rolls back the whole transaction, whatever the name
            // is. SQL Server accepts only the outermost transaction's name and otherwise raises
            // error 6401.
            if (!string.IsNullOrEmpty(name) && this.savepoints.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                this.Raw("ROLLBACK TO \"" + name.Replace("\"", "\"\"") + "\"");
                return;
            }

            if (this.tranCount == 0)
            {
                throw new SqlFault(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            }

            this.tranCount = 0;
            this.savepoints.Clear();
            this.Raw("ROLLBACK");
            resultSink.EnvChange(10, new byte[0], BitConverter.GetBytes(this.transactionId + ((long)this.spid << 32)));
        }

        public void SaveTransaction(string name)
        {
            this.Raw("SAVEPOINT \"" + name.Replace("\"", "\"\"") + "\"");
            this.savepoints.Add(name);
        }

        /// <summary>A pooled connection handed to a new user: an open transaction is rolled back.</summary>
        public void ResetSession()
        {
            // Only the transaction and NOCOUNT are reset; FMTONLY and temporary tables made by
            // earlier batches stay on the connection. SQL Server's sp_reset_connection also
            // restores SET options and drops the session's temporary tables.
            if (this.tranCount > 0)
            {
                this.tranCount = 0;
                this.savepoints.Clear();
                this.Raw("ROLLBACK");
            }

            this.noCount = false;
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }

        private void Raw(string sql)
        {
            using (var command = new SqliteCommand(sql, this.connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    throw Map(ex, sql);
                }
            }
        }

        #region Parsing

        private abstract class Statement
        {
        }

        private sealed class Simple : Statement
        {
            public List<Token> Tokens;
        }

        private sealed class Block : Statement
        {
            public List<Statement> Body = new List<Statement>();
        }

        private sealed class Conditional : Statement
        {
            public bool Loop;
            public List<Token> Condition;
            public Statement Then;
            public Statement Else;
        }

        private sealed class TryCatch : Statement
        {
            public Block Try;
            public Block Catch;
        }

        private sealed class Signal : Exception
        {
            public string Kind;
        }

        private Statement Parse(List<Token> t, ref int i)
        {
            while (i < t.Count && t[i].IsOp(";")) i++;
            if (i >= t.Count) return null;
            if (t[i].Is("BEGIN") && i + 1 < t.Count && t[i + 1].Is("TRY"))
            {
                i += 2;
                var result = new TryCatch { Try = this.ParseBlock(t, ref i) };
                if (i + 1 < t.Count && t[i].Is("BEGIN") && t[i + 1].Is("CATCH"))
                {
                    i += 2;
                    result.Catch = this.ParseBlock(t, ref i);
                }

                return result;
            }

            if (t[i].Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION") || t[i + 1].Is("DISTRIBUTED"))))
            {
                i++;
                return this.ParseBlock(t, ref i);
            }

            if (t[i].Is("IF") || t[i].Is("WHILE"))
            {
                var result = new Conditional { Loop = t[i].Is("WHILE") };
                int start = ++i;
                for (int depth = 0; i < t.Count; i++)
                {
                    if (t[i].IsOp("(")) depth++;
                    if (t[i].IsOp(")")) depth--;
                    if (depth == 0 && i > start && t[i].Kind == TokenKind.Word && Starters.Contains(t[i].Text)) break;
                }

                result.Condition = t.GetRange(start, i - start);
                result.Then = this.Parse(t, ref i);
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (!result.Loop && i < t.Count && t[i].Is("ELSE"))
                {
                    i++;
                    result.Else = this.Parse(t, ref i);
                }

                return result;
            }

            return new Simple { Tokens = ReadSimple(t, ref i) };
        }

        private Block ParseBlock(List<Token> t, ref int i)
        {
            var block = new Block();
            while (true)
            {
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (i >= t.Count) return block;
                if (t[i].Is("END"))
                {
                    i++;
                    if (i < t.Count && (t[i].Is("TRY") || t[i].Is("CATCH"))) i++;
                    return block;
                }

                block.Body.Add(this.Parse(t, ref i));
            }
        }

        private static List<Token> ReadSimple(List<Token> t, ref int i)
        {
            int start = i;
            string head = t[i].Upper ?? string.Empty;
            i++;
            if (head == "BEGIN" || head == "COMMIT" || head == "ROLLBACK" || head == "SAVE")
            {
                // BEGIN DISTRIBUTED TRAN runs as an ordinary local transaction, without the
                // distributed coordinator SQL Server enlists.
                if (i < t.Count && (t[i].Is("DISTRIBUTED"))) i++;
                if (i < t.Count && (t[i].Is("TRAN") || t[i].Is("TRANSACTION") || t[i].Is("WORK"))) i++;
                if (i < t.Count && (t[i].Kind == TokenKind.Quoted || t[i].Kind == TokenKind.Variable || (t[i].Kind == TokenKind.Word && !Starters.Contains(t[i].Text) && !t[i].Is("END") && !t[i].Is("ELSE")))) i++;
                return t.GetRange(start, i - start);
            }

            if ((head == "CREATE" || head == "ALTER") && i < t.Count && (t[i].Is("PROC") || t[i].Is("PROCEDURE")))
            {
                i = t.Count;
                return t.GetRange(start, i - start);
            }

            bool main = head != "WITH", inserted = false, set = false;
            int depth = 0, cases = 0;
            for (; i < t.Count; i++)
            {
                var x = t[i];
                if (x.IsOp("(")) depth++;
                if (x.IsOp(")")) depth--;
                if (depth > 0) continue;
                if (x.IsOp(";")) break;
                if (x.Is("CASE")) cases++;
                if (x.Is("END")) { if (cases == 0) break; cases--; }
                if (cases > 0) continue;
                if (x.Is("ELSE")) break;
                var previous = t[i - 1];
                if (head == "MERGE" || x.Kind != TokenKind.Word) continue;
                if ((previous.Is("ON") || previous.Is("FOR")) && (x.Is("DELETE") || x.Is("UPDATE") || x.Is("INSERT"))) continue;
                if (x.Is("WITH") && i + 2 < t.Count && t[i + 1].IsName && !t[i + 1].Is("TIES") && (t[i + 2].Is("AS") || t[i + 2].IsOp("("))) break;
                if (!Starters.Contains(x.Text)) continue;
                string u = x.Upper;
                if (u == "SELECT" && (previous.Is("UNION") || previous.Is("ALL") || previous.Is("EXCEPT") || previous.Is("INTERSECT"))) continue;
                if (u == "SELECT" && head == "INSERT" && !inserted && !t.GetRange(start, i - start).Any(y => y.Is("VALUES"))) { inserted = true; continue; }
                if ((u == "SELECT" || u == "INSERT" || u == "UPDATE" || u == "DELETE") && !main) { main = true; head = u; continue; }
                if (u == "SET" && head == "UPDATE" && !set) { set = true; continue; }
                if (u == "SET" && head == "ALTER") continue;
                break;
            }

            return t.GetRange(start, i - start);
        }

        #endregion

        #region Running

        private void Run(Statement statement)
        {
            var block = statement as Block;
            if (block != null)
            {
                foreach (var s in block.Body) this.Run(s);
                return;
            }

            var conditional = statement as Conditional;
            if (conditional != null)
            {
                if (!conditional.Loop)
                {
                    if (this.IsTrue(conditional.Condition)) this.Run(conditional.Then);
                    else if (conditional.Else != null) this.Run(conditional.Else);
                    return;
                }

                // WHILE stops silently after a million passes even when its condition still holds;
                // SQL Server loops until the condition is false.
                for (int guard = 0; this.IsTrue(conditional.Condition) && guard < 1000000; guard++)
                {
                    try
                    {
                        this.Run(conditional.Then);
                    }
                    catch (Signal signal)
                    {
                        if (signal.Kind == "BREAK") break;
                        if (signal.Kind != "CONTINUE") throw;
                    }
                }

                return;
            }

            var tryCatch = statement as TryCatch;
            if (tryCatch != null)
            {
                try
                {
                    this.Run(tryCatch.Try);
                }
                catch (SqlFault fault)
                {
                    this.lastError = fault;
                    if (tryCatch.Catch != null) this.Run(tryCatch.Catch);
                }

                return;
            }

            this.RunSimple(((Simple)statement).Tokens);
        }

        private void RunSimple(List<Token> t)
        {
            if (t.Count == 0) return;
            switch (t[0].Upper)
            {
                case "DECLARE":
                    foreach (var item in TSql.SplitCommas(t, 1, t.Count))
                    {
                        if (item.Count > 1 && item[1].Is("TABLE"))
                        {
                            // A table variable lives as a temporary table for the rest of the batch.
                            this.tableVariables.Add(item[0].Text);
                            this.Raw("DROP TABLE IF EXISTS temp.\"" + item[0].Text + "\"");
                            var create = new List<Token> { new Token(TokenKind.Word, "CREATE"), new Token(TokenKind.Word, "TEMP"), new Token(TokenKind.Word, "TABLE"), new Token(TokenKind.Quoted, item[0].Text) };
                            create.AddRange(item.Skip(2));
                            this.Query(create, new LastResultSink());
                            continue;
                        }

                        int equals = item.FindIndex(x => x.IsOp("="));
                        // DECLARE without an initialiser sets the variable to NULL each time it
                        // runs, so inside a loop it wipes the previous pass's value. In SQL Server
                        // such a declaration does not reset the value.
                        this.variables[item[0].Text] = equals < 0 ? null : this.Scalar(item.Skip(equals + 1).ToList());
                    }

                    return;
                // Only SET @variable, NOCOUNT and FMTONLY have an effect. Other options, such as
                // XACT_ABORT or TRANSACTION ISOLATION LEVEL, are ignored here, while SQL Server
                // applies them.
                case "SET":
                    if (t.Count > 2 && t[1].Kind == TokenKind.Variable)
                    {
                        var expression = t.Skip(3).ToList();
                        if (t[2].Text.Length == 2)
                        {
                            expression.Insert(0, new Token(TokenKind.Op, "("));
                            expression.Insert(0, new Token(TokenKind.Op, t[2].Text.Substring(0, 1)));
                            expression.Insert(0, t[1]);
                            expression.Add(new Token(TokenKind.Op, ")"));
                        }

                        this.variables[t[1].Text] = this.Scalar(expression);
                    }
                    else if (t.Count > 2 && t[1].Is("NOCOUNT"))
                    {
                        this.noCount = t[2].Is("ON");
                    }
                    else if (t.Count > 2 && t[1].Is("FMTONLY"))
                    {
                        this.formatOnly = t[2].Is("ON");
                    }

                    return;
                case "BEGIN": this.BeginTransaction(this.sink); return;
                case "COMMIT": this.CommitTransaction(this.sink); return;
                case "ROLLBACK": this.RollbackTransaction(t.Count > 1 && !t[t.Count - 1].Is("TRAN") && !t[t.Count - 1].Is("TRANSACTION") && !t[t.Count - 1].Is("WORK") ? t[t.Count - 1].Text : null, this.sink); return;
                case "SAVE": this.SaveTransaction(t[t.Count - 1].Text); return;
                // PRINT sends no message to the client, and USE neither switches database nor
                // reports a change, unlike SQL Server.
                case "PRINT": case "USE": case "GO": return;
                case "RETURN": case "BREAK": case "CONTINUE": throw new Signal { Kind = t[0].Upper };
                // RAISERROR always throws 50000 with its first argument as text, ignoring
                // severity, state and the %-style arguments. A severity of 10 or less, which SQL
                // Server sends only as a message without entering CATCH, therefore ends the batch
                // or enters CATCH here.
                case "RAISERROR":
                    var args = TSql.SplitCommas(t, 2, TSql.Close(t, 1));
                    throw new SqlFault(50000, Convert.ToString(this.Scalar(args[0]), CultureInfo.InvariantCulture));
                case "THROW":
                    // A bare THROW rethrows the last caught fault anywhere, even outside CATCH and
                    // long after it, because lastError is never cleared. SQL Server allows a bare
                    // THROW only inside a CATCH block.
                    if (t.Count == 1 && this.lastError != null) throw this.lastError;
                    var parts = TSql.SplitCommas(t, 1, t.Count);
                    throw new SqlFault(Convert.ToInt32(this.Scalar(parts[0]), CultureInfo.InvariantCulture), Convert.ToString(this.Scalar(parts[1]), CultureInfo.InvariantCulture));
                case "INSERT":
                    if (t.Count > 2 && t[1].Is("BULK"))
                    {
                        // SqlBulkCopy: INSERT BULK [dbo].[T] ([col] type, ...) WITH (...); the rows follow as a bulk load.
                        int open = t.FindIndex(x => x.IsOp("("));
                        this.bulkTable = t[open - 1].Text;
                        this.bulkColumns = TSql.SplitCommas(t, open + 1, TSql.Close(t, open)).Select(c => c[0].Text).ToList();
                        return;
                    }

                    break;
                // Only SqlBulkCopy's collation query is answered. Every other EXEC in a batch
                // fails with 2812, even for a procedure stored by CREATE PROCEDURE, which runs
                // only through ExecuteProcedure; SQL Server would run it.
                case "EXEC": case "EXECUTE":
                    var collations = t.FirstOrDefault(x => x.Text.EndsWith("sp_tablecollations_100", StringComparison.OrdinalIgnoreCase) || x.Text.EndsWith("sp_tablecollations_90", StringComparison.OrdinalIgnoreCase));
                    if (collations != null)
                    {
                        // The column collations SqlBulkCopy asks for: one row per column of the table, in order.
                        string table = TSql.Tokenize(t[t.Count - 1].Text).Last(x => x.IsName).Text;
                        this.variables["@__table"] = table;
                        this.Query(TSql.Tokenize("SELECT cid + 1 AS colid, name, 0x0904D00034 AS tds_collation_100, 'SQL_Latin1_General_CP1_CI_AS' AS collation_name FROM pragma_table_info(@@table) ORDER BY cid"), this.sink);
                        return;
                    }

                    throw new SqlFault(2812, "Could not find stored procedure '" + (t.Count > 1 ? t[1].Text : string.Empty) + "'.");
                case "CREATE":
                    if (t.Count > 3 && (t[1].Is("PROC") || t[1].Is("PROCEDURE")))
                    {
                        int asAt = 2;
                        for (int depth = 0; asAt < t.Count && !(depth == 0 && t[asAt].Is("AS")); asAt++)
                        {
                            if (t[asAt].IsOp("(")) depth++;
                            if (t[asAt].IsOp(")")) depth--;
                        }

                        int nameEnd = 2;
                        while (nameEnd + 1 < asAt && t[nameEnd + 1].IsOp(".")) nameEnd += 2;
                        this.Store("__procedures", "parameters, body", t[nameEnd].Text, nameEnd + 1 < asAt ? this.batch.Substring(t[nameEnd + 1].Start, t[asAt].Start - t[nameEnd + 1].Start) : string.Empty, this.batch.Substring(t[asAt + 1].Start));
                        return;
                    }

                    if (t.Count > 4 && t[1].Is("TYPE"))
                    {
                        int open = t.FindIndex(x => x.IsOp("("));
                        this.Store("__types", "columns", t[open - 3].Text, this.batch.Substring(t[open].Start, t[TSql.Close(t, open)].Start + 1 - t[open].Start));
                        return;
                    }

                    break;
                case "ALTER":
                    int add = t.FindIndex(x => x.Is("ADD"));
                    // ALTER without ADD, and ADD CONSTRAINT, PRIMARY KEY or FOREIGN KEY, do
                    // nothing, so such table changes are neither applied nor enforced, unlike in
                    // SQL Server.
                    if (add < 0 || t[add + 1].Is("CONSTRAINT") || t[add + 1].Is("PRIMARY") || t[add + 1].Is("FOREIGN")) return;
                    t = new List<Token>(t);
                    t.Insert(add + 1, new Token(TokenKind.Word, "COLUMN"));
                    break;
                case "MERGE":
                    this.Merge(t);
                    return;
                case "SELECT":
                    int first = 1;
                    if (t[first].Is("TOP")) first += t[first + 1].IsOp("(") ? TSql.Close(t, first + 1) - first + 1 : 2;
                    if (first + 1 < t.Count && t[first].Kind == TokenKind.Variable && t[first + 1].IsOp("="))
                    {
                        this.AssigningSelect(t, first);
                        return;
                    }

                    break;
            }

            this.Query(t, this.sink);
        }

        /// <summary>
        /// MERGE [INTO] target [WITH (hints)] [AS] t USING (query) | table [AS] s [(columns)] ON condition
        /// WHEN MATCHED [AND c] THEN UPDATE SET ... | DELETE, WHEN NOT MATCHED [BY TARGET] [AND c] THEN INSERT (...) VALUES (...):
        /// for each row of the source, the matched clause runs on the target rows the condition finds,
        /// or the not-matched clause inserts when it finds none.
        /// </summary>
        private void Merge(List<Token> t)
        {
            int i = t[1].Is("INTO") ? 2 : 1;
            int nameStart = i;
            while (i + 2 < t.Count && t[i + 1].IsOp(".")) i += 2;
            var target = t.GetRange(nameStart, i - nameStart + 1);
            i++;
            if (t[i].Is("WITH") && t[i + 1].IsOp("(")) i = TSql.Close(t, i + 1) + 1;
            if (t[i].Is("AS")) i++;
            var alias = t[i].Is("USING") ? target[target.Count - 1] : t[i++];
            i++;
            List<Token> source;
            if (t[i].IsOp("("))
            {
                int close = TSql.Close(t, i);
                source = t.GetRange(i + 1, close - i - 1);
                i = close + 1;
            }
            else
            {
                source = new List<Token> { new Token(TokenKind.Word, "SELECT * FROM") };
                while (i + 2 < t.Count && t[i + 1].IsOp(".")) i += 2;
                source.Add(t[i++]);
            }

            if (t[i].Is("AS")) i++;
            var sourceAlias = t[i++];
            List<string> columns = null;
            if (t[i].IsOp("("))
            {
                int close = TSql.Close(t, i);
                columns = TSql.SplitCommas(t, i + 1, close).Select(c => c[0].Text).ToList();
                i = close + 1;
            }

            var clauses = new List<List<Token>>();
            for (int depth = 0, start = i; i <= t.Count; i++)
            {
                if (i < t.Count && t[i].IsOp("(")) depth++;
                if (i < t.Count && t[i].IsOp(")")) depth--;
                if (i == t.Count || (depth == 0 && (t[i].Is("WHEN") || t[i].IsOp(";"))))
                {
                    clauses.Add(t.GetRange(start, i - start));
                    start = i + 1;
                }
            }

            var on = clauses[0].Skip(1).ToList();
            var rows = new LastResultSink();
            this.Query(source, rows);
            long affected = 0;
            // Each source row is matched and applied in turn, so a target row inserted or changed
            // for one source row is seen by the next. A target row matched by several source rows
            // is changed each time, where SQL Server joins first and raises error 8672.
            foreach (var row in rows.Last == null ? new List<object[]>() : rows.Last.Rows)
            {
                var names = columns ?? rows.Last.Names.ToList();
                Func<List<Token>, List<Token>> bind = tokens =>
                {
                    var bound = new List<Token>();
                    for (int k = 0; k < tokens.Count; k++)
                    {
                        int column = k + 2 < tokens.Count && string.Equals(tokens[k].Text, sourceAlias.Text, StringComparison.OrdinalIgnoreCase) && tokens[k].IsName && tokens[k + 1].IsOp(".")
                            ? names.FindIndex(n => string.Equals(n, tokens[k + 2].Text, StringComparison.OrdinalIgnoreCase)) : -1;
                        if (column < 0) { bound.Add(tokens[k]); continue; }
                        this.variables["@__merge" + column] = ToSqlite(row[column]);
                        bound.Add(new Token(TokenKind.Variable, "@__merge" + column));
                        k += 2;
                    }

                    return bound;
                };
                var from = new List<Token>(target) { new Token(TokenKind.Word, "AS"), alias, new Token(TokenKind.Word, "WHERE (") };
                from.AddRange(bind(on));
                from.Add(new Token(TokenKind.Op, ")"));
                var count = new List<Token> { new Token(TokenKind.Word, "(SELECT COUNT(*) FROM") };
                count.AddRange(from);
                count.Add(new Token(TokenKind.Op, ")"));
                bool matched = Convert.ToInt64(this.Scalar(count), CultureInfo.InvariantCulture) > 0;
                foreach (var clause in clauses.Skip(1).Where(c => c.Count > 0))
                {
                    bool not = clause[0].Is("NOT");
                    int then = clause.FindIndex(x => x.Is("THEN"));
                    if (clause.Take(then).Any(x => x.Is("SOURCE"))) throw new SqlFault(50000, "WHEN NOT MATCHED BY SOURCE is not supported by the SQL Server stand-in.");
                    if (not == matched) continue;
                    int and = clause.FindIndex(x => x.Is("AND"));
                    var action = bind(clause.Skip(then + 1).ToList());
                    var statement = new List<Token>();
                    if (action[0].Is("INSERT"))
                    {
                        statement.Add(new Token(TokenKind.Word, "INSERT"));
                        statement.Add(new Token(TokenKind.Word, "INTO"));
                        statement.AddRange(target);
                        statement.AddRange(action.Skip(1));
                        if (and >= 0 && and < then)
                        {
                            var test = new List<Token> { new Token(TokenKind.Word, "CASE WHEN") };
                            test.AddRange(bind(clause.GetRange(and + 1, then - and - 1)));
                            test.Add(new Token(TokenKind.Word, "THEN 1 ELSE 0 END"));
                            if (Convert.ToInt64(this.Scalar(test), CultureInfo.InvariantCulture) == 0) continue;
                        }
                    }
                    else
                    {
                        statement.Add(action[0]);
                        if (action[0].Is("DELETE")) statement.Add(new Token(TokenKind.Word, "FROM"));
                        statement.AddRange(from.Take(target.Count + 2));
                        statement.AddRange(action.Skip(1));
                        statement.AddRange(from.Skip(target.Count + 2));
                        if (and >= 0 && and < then)
                        {
                            statement.Add(new Token(TokenKind.Word, "AND ("));
                            statement.AddRange(bind(clause.GetRange(and + 1, then - and - 1)));
                            statement.Add(new Token(TokenKind.Op, ")"));
                        }
                    }

                    this.Query(statement, new LastResultSink());
                    affected += this.rowCount;
                    break;
                }
            }

            this.rowCount = affected;
            this.sink.Done(0xC5, affected, !this.noCount);
        }

        /// <summary>
        /// INSERT OR REPLACE means creating a procedure or type whose name already exists silently
        /// replaces it; SQL Server raises error 2714.
        /// </summary>
        private void Store(string table, string columns, string name, params string[] values)
        {
            using (var command = new SqliteCommand("INSERT OR REPLACE INTO " + table + " (name, " + columns + ") VALUES (@name" + string.Concat(values.Select((v, i) => ", @v" + i)) + ")", this.connection))
            {
                command.Parameters.Add(new SqliteParameter("@name", name));
                for (int i = 0; i < values.Length; i++) command.Parameters.Add(new SqliteParameter("@v" + i, values[i]));
                command.ExecuteNonQuery();
            }
        }

        private void AssigningSelect(List<Token> t, int first)
        {
            int from = first;
            for (int depth = 0; from < t.Count; from++)
            {
                if (t[from].IsOp("(")) depth++;
                if (t[from].IsOp(")")) depth--;
                if (depth == 0 && (t[from].Is("FROM") || t[from].Is("WHERE") || t[from].Is("ORDER") || t[from].Is("GROUP"))) break;
            }

            var targets = new List<string>();
            var query = t.Take(first).ToList();
            foreach (var item in TSql.SplitCommas(t, first, from))
            {
                if (targets.Count > 0) query.Add(new Token(TokenKind.Op, ","));
                targets.Add(item[0].Text);
                query.AddRange(item.Skip(2));
            }

            query.AddRange(t.Skip(from));
            var collector = new LastResultSink();
            this.Query(query, collector);
            if (collector.Last != null && collector.Last.Rows.Count > 0)
            {
                var row = collector.Last.Rows[collector.Last.Rows.Count - 1];
                for (int c = 0; c < targets.Count; c++) this.variables[targets[c]] = ToSqlite(row[c]);
            }
        }

        private bool IsTrue(List<Token> condition)
        {
            var expression = new List<Token> { new Token(TokenKind.Word, "CASE WHEN") };
            expression.AddRange(condition);
            expression.Add(new Token(TokenKind.Word, "THEN 1 ELSE 0 END"));
            return Convert.ToInt64(this.Scalar(expression), CultureInfo.InvariantCulture) == 1;
        }

        private object Scalar(List<Token> expression)
        {
            var query = new List<Token> { new Token(TokenKind.Word, "SELECT") };
            query.AddRange(expression);
            var collector = new LastResultSink();
            this.Query(query, collector);
            // A subquery yielding several rows gives its first value here, where SQL Server raises
            // error 512 for an assignment such as SET @v = (subquery).
            return collector.Last == null || collector.Last.Rows.Count == 0 ? null : ToSqlite(collector.Last.Rows[0][0]);
        }

        private object Lookup(string name)
        {
            switch (name)
            {
                case "@@rowcount": return this.rowCount;
                case "@@trancount": return (long)this.tranCount;
                // last_insert_rowid is the rowid of the connection's last insert into any table,
                // even one without an identity column. After inserts only into such tables, SQL
                // Server's @@IDENTITY is NULL.
                case "@@identity": using (var c = new SqliteCommand("SELECT last_insert_rowid()", this.connection)) return c.ExecuteScalar();
                // @@ERROR is always 0 here; SQL Server gives the number of the error raised by the
                // previous statement.
                case "@@error": return 0L;
                case "@@spid": return (long)this.spid;
                case "@@version": return "Microsoft SQL Server stand-in (SQLite)";
                case "@@servername": return "127.0.0.1";
                case "@@table": return this.variables["@__table"];
            }

            object value;
            if (!this.variables.TryGetValue(name, out value)) throw new SqlFault(137, "Must declare the scalar variable \"" + name + "\".");
            return value;
        }

        private void Query(List<Token> statement, IResultSink target)
        {
            string head = statement[0].Upper;
            if (head == "WITH")
            {
                int depth = 0;
                foreach (var x in statement)
                {
                    if (x.IsOp("(")) depth++;
                    if (x.IsOp(")")) depth--;
                    if (depth == 0 && (x.Is("SELECT") || x.Is("INSERT") || x.Is("UPDATE") || x.Is("DELETE"))) { head = x.Upper; break; }
                }
            }

            statement = statement.Select(x => x.Kind == TokenKind.Variable && this.tableVariables.Contains(x.Text) ? new Token(TokenKind.Quoted, x.Text) : x).ToList();
            List<Token> outputInto;
            var rewritten = TSql.Rewrite(statement, n => this.variables.ContainsKey(n) ? this.variables[n] : null, out outputInto);
            if (outputInto != null)
            {
                // OUTPUT ... INTO target: the returned rows go into the target instead of to the client.
                var collector = new LastResultSink();
                this.Query(rewritten, collector);
                foreach (var row in collector.Last == null ? new List<object[]>() : collector.Last.Rows)
                {
                    var insert = new List<Token> { new Token(TokenKind.Word, "INSERT INTO") };
                    insert.AddRange(outputInto.Select(x => x.Kind == TokenKind.Variable && this.tableVariables.Contains(x.Text) ? new Token(TokenKind.Quoted, x.Text) : x));
                    insert.Add(new Token(TokenKind.Word, "VALUES ("));
                    for (int c = 0; c < row.Length; c++)
                    {
                        string name = "@__output" + c;
                        this.variables[name] = ToSqlite(row[c]);
                        if (c > 0) insert.Add(new Token(TokenKind.Op, ","));
                        insert.Add(new Token(TokenKind.Variable, name));
                    }

                    insert.Add(new Token(TokenKind.Op, ")"));
                    this.Query(insert, new LastResultSink());
                }

                long affected = collector.Last == null ? 0 : collector.Last.Rows.Count;
                this.rowCount = affected;
                target.Done(head == "INSERT" ? (byte)0xC3 : head == "DELETE" ? (byte)0xC4 : (byte)0xC5, affected, !this.noCount);
                return;
            }

            if (rewritten.Any(x => x.Is("sys_dm_exec_sessions") || x.Is("sys_dm_exec_connections"))) Sessions.Fill(this.connection);
            string sql = TSql.Join(rewritten);
            using (var command = new SqliteCommand(sql, this.connection))
            {
                foreach (var name in rewritten.Where(x => x.Kind == TokenKind.Variable).Select(x => x.Text).Distinct())
                {
                    command.Parameters.Add(new SqliteParameter(new Token(TokenKind.Variable, name).ToString(), this.Lookup(name) ?? DBNull.Value));
                }

                long count;
                bool rows;
                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        rows = reader.FieldCount > 0;
                        count = 0;
                        if (rows)
                        {
                            var set = new ResultSet { Names = new string[reader.FieldCount], DeclaredTypes = new string[reader.FieldCount] };
                            for (int c = 0; c < reader.FieldCount; c++)
                            {
                                set.Names[c] = reader.GetName(c);
                                string declared = reader.GetDataTypeName(c) ?? string.Empty;
                                set.DeclaredTypes[c] = Regex.IsMatch(declared, "^(INTEGER|TEXT|REAL|BLOB|NULL|NUMERIC)?$", RegexOptions.IgnoreCase) ? string.Empty : declared;
                            }

                            var hints = CastHints(statement);
                            for (int c = 0; hints != null && hints.Count == set.Names.Length && c < hints.Count; c++)
                            {
                                if (set.DeclaredTypes[c].Length == 0 && hints[c] != null) set.DeclaredTypes[c] = hints[c];
                            }

                            // With FMTONLY ON the statement still executes, so INSERT, UPDATE and
                            // DELETE still change data and only the rows go unread. SQL Server
                            // returns just the column metadata without running the statement.
                            while (!this.formatOnly && reader.Read())
                            {
                                var values = new object[reader.FieldCount];
                                for (int c = 0; c < values.Length; c++) values[c] = Read(reader, c, set.DeclaredTypes[c]);
                                set.Rows.Add(values);
                            }

                            count = set.Rows.Count;
                            target.Result(set);
                        }

                        reader.Close();
                        if (!rows) count = Math.Max(0, reader.RecordsAffected);
                    }
                }
                catch (SqliteException ex)
                {
                    throw Map(ex, sql);
                }

                bool data = head == "SELECT" || head == "INSERT" || head == "UPDATE" || head == "DELETE";
                // @@ROWCOUNT changes only after SELECT, INSERT, UPDATE, DELETE, MERGE and OUTPUT
                // INTO. In SQL Server, SET @v, IF and most other statements also reset it.
                if (data) this.rowCount = count;
                if (data) Sessions.Count(this.spid, head, count);
                if (data || rows)
                {
                    byte doneCommand = head == "INSERT" ? (byte)0xC3 : head == "DELETE" ? (byte)0xC4 : head == "UPDATE" ? (byte)0xC5 : (byte)0xC1;
                    target.Done(doneCommand, count, !this.noCount);
                }
            }
        }

        /// <summary>
        /// The SQL Server type of each select list item that is a CAST or CONVERT (also inside CASE or
        /// ISNULL), which SQLite's result loses: CASE WHEN ... THEN CAST(1 AS bit) ... END reads as bit.
        /// An item that reads a derived table's column ([UnionAll1].[C2]) takes the type of a CAST at
        /// that column's place in one of the table's UNION branches: SQLite reports the declared type
        /// of one branch only, and a CAST(NULL AS uniqueidentifier) there leaves the column untyped.
        /// </summary>
        private static List<string> CastHints(List<Token> statement)
        {
            int select = statement.FindIndex(x => x.Is("SELECT"));
            if (select < 0 || statement.Take(select).Any(x => x.IsOp("("))) return null;
            var outer = TSql.SelectItems(statement, select);
            if (outer.Any(item => item.Count == 1 && item[0].IsOp("*") || item.Count > 2 && item[item.Count - 1].IsOp("*"))) return null;
            var derived = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int open = select + 1; open + 1 < statement.Count; open++)
            {
                if (!statement[open].IsOp("(") || !statement[open + 1].Is("SELECT")) continue;
                int close = TSql.Close(statement, open), at = close + 1;
                if (at < statement.Count && statement[at].Is("AS")) at++;
                if (at >= statement.Count || !statement[at].IsName) continue;
                var branches = new List<List<List<Token>>> { TSql.SelectItems(statement, open + 1) };
                for (int i = open + 1, depth = 0; i < close; i++)
                {
                    if (statement[i].IsOp("(")) depth++;
                    if (statement[i].IsOp(")")) depth--;
                    int next = i + (i + 1 < close && statement[i + 1].Is("ALL") ? 2 : 1);
                    if (depth == 0 && statement[i].Is("UNION") && statement[next].Is("SELECT")) branches.Add(TSql.SelectItems(statement, next));
                }

                for (int c = 0; c < branches[0].Count; c++)
                {
                    var column = branches[0][c];
                    string hint = branches.Where(x => c < x.Count).Select(x => CastHint(x[c])).FirstOrDefault(x => x != null);
                    if (hint != null && column.Count > 0) derived[statement[at].Text + "." + column[column.Count - 1].Text] = hint;
                }
            }

            var hints = new List<string>();
            foreach (var item in outer)
            {
                string hint = CastHint(item), inner;
                if (hint == null && item.Count >= 3 && item[1].IsOp(".") && (item.Count == 3 || item.Count == 5 && item[3].Is("AS")) && derived.TryGetValue(item[0].Text + "." + item[2].Text, out inner))
                {
                    hint = inner;
                }

                hints.Add(hint);
            }

            return hints;
        }

        private static string CastHint(List<Token> item)
        {
            string hint = null;
            if (item.Count > 0 && (item[0].Is("CAST") || item[0].Is("CONVERT") || item[0].Is("CASE") || item[0].Is("ISNULL") || item[0].Is("COALESCE")))
            {
                int cast = item.FindIndex(x => x.Is("CAST") || x.Is("CONVERT"));
                if (cast >= 0 && item[cast].Is("CONVERT") && cast + 2 < item.Count) hint = item[cast + 2].Text;
                if (cast >= 0 && item[cast].Is("CAST"))
                {
                    int close = TSql.Close(item, cast + 1);
                    int at = item.FindLastIndex(close, close - cast, x => x.Is("AS"));
                    if (at > 0 && at + 1 < item.Count) hint = item[at + 1].Text;
                }
            }

            return hint != null && Regex.IsMatch(hint, "^(bit|int|bigint|smallint|tinyint|uniqueidentifier|datetime|datetime2|date|decimal|numeric|money|float)$", RegexOptions.IgnoreCase) ? hint : null;
        }

        private static object Read(SqliteDataReader reader, int column, string declared)
        {
            if (reader.IsDBNull(column)) return null;
            try
            {
                var value = reader.GetValue(column);
                if (value is string && declared.Length == 0 && Regex.IsMatch((string)value, @"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(\.\d+)?$"))
                {
                    return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                }

                return value;
            }
            catch (Exception)
            {
                try { return reader.GetString(column); }
                catch (Exception) { return null; }
            }
        }

        private static object ToSqlite(object value)
        {
            if (value == null || value is DBNull) return null;
            if (value is bool) return (bool)value ? 1L : 0L;
            if (value is byte || value is short || value is int || value is long || value is ushort || value is uint || value is sbyte) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is float || value is double || value is decimal) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (value is DateTime) return ((DateTime)value).ToString(SqlFunctions.DateFormat, CultureInfo.InvariantCulture);
            if (value is Guid || value is TimeSpan) return value.ToString();
            return value;
        }

        private static SqlFault Map(SqliteException ex, string sql)
        {
            string m = ex.Message.Replace("\r", " ").Replace("\n", " ");
            string detail = " [SQLite: " + m + " | " + sql + "]";
            Match match;
            if ((match = Regex.Match(m, @"UNIQUE constraint failed: (\w+)\.")).Success)
                return new SqlFault(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key in object 'dbo." + match.Groups[1].Value + "'." + detail);
            if (m.Contains("FOREIGN KEY constraint failed") || m.Contains("CHECK constraint failed"))
                return new SqlFault(547, "The statement conflicted with a FOREIGN KEY or CHECK constraint." + detail);
            if ((match = Regex.Match(m, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlFault(515, "Cannot insert the value NULL into column '" + match.Groups[2].Value + "', table 'dbo." + match.Groups[1].Value + "'; column does not allow nulls." + detail);
            if ((match = Regex.Match(m, @"no such table: (\S+)")).Success)
                return new SqlFault(208, "Invalid object name '" + match.Groups[1].Value + "'." + detail);
            if ((match = Regex.Match(m, @"no such column: (\S+)")).Success)
                return new SqlFault(207, "Invalid column name '" + match.Groups[1].Value + "'." + detail);
            if ((match = Regex.Match(m, @"no such function: (\S+)")).Success)
                return new SqlFault(195, "'" + match.Groups[1].Value + "' is not a recognized built-in function name." + detail);
            // A lock still busy after busy_timeout is reported as deadlock 1205, though no
            // deadlock is detected. SQL Server by default waits without a time limit and raises
            // 1205 only for a real deadlock.
            if (m.Contains("locked") || m.Contains("busy"))
                return new SqlFault(1205, "Transaction was deadlocked on lock resources with another process." + detail);
            if (m.Contains("syntax error") || m.Contains("near"))
                return new SqlFault(102, "Incorrect syntax." + detail);
            return new SqlFault(50000, m + detail);
        }

        #endregion

        private sealed class LastResultSink : IResultSink
        {
            public ResultSet Last;

            public void Result(ResultSet set) { this.Last = set; }

            public void Done(byte command, long count, bool hasCount) { }

            public void EnvChange(byte type, byte[] newValue, byte[] oldValue) { }
        }
    }
}
