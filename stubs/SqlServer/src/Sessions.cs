// Stand-in for SQL Server: the server's sessions and connections, as sys.dm_exec_sessions and
// sys.dm_exec_connections show them. Each client connection of this process is one session: its
// login (host, program, user), the time of its connection and of its last request, the time its
// requests took and the statements they ran (reads: queries, writes: data changes, logical reads:
// rows read).
using System;
using System.Collections.Concurrent;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServer
{
    internal sealed class Session
    {
        public int Id;
        public string HostName;
        public string ProgramName;
        public string LoginName;
        public string ClientAddress;
        public int ClientPort;
        public int DatabaseId;
        public DateTime LoginTime = DateTime.Now;
        public DateTime LastRequestStart = DateTime.Now;
        public DateTime LastRequestEnd = DateTime.Now;
        public long CpuTime;
        public long Reads;
        public long Writes;
        public long LogicalReads;
    }

    internal static class Sessions
    {
        public static readonly ConcurrentDictionary<int, Session> All = new ConcurrentDictionary<int, Session>();

        public static void Count(int spid, string head, long rows)
        {
            Session session;
            if (!All.TryGetValue(spid, out session)) return;
            if (head == "SELECT") { session.Reads++; session.LogicalReads += rows; }
            if (head == "INSERT" || head == "UPDATE" || head == "DELETE") session.Writes++;
        }

        /// <summary>Fills the connection's temporary tables sys_dm_exec_sessions and sys_dm_exec_connections with the sessions as they stand.</summary>
        public static void Fill(SqliteConnection connection)
        {
            Run(connection, "DROP TABLE IF EXISTS temp.sys_dm_exec_sessions");
            Run(connection, "DROP TABLE IF EXISTS temp.sys_dm_exec_connections");
            Run(connection, "CREATE TEMP TABLE sys_dm_exec_sessions (session_id INTEGER, login_time DATETIME, host_name TEXT, program_name TEXT, login_name TEXT, status TEXT, database_id INTEGER, cpu_time INTEGER, memory_usage INTEGER, reads INTEGER, writes INTEGER, logical_reads INTEGER, last_request_start_time DATETIME, last_request_end_time DATETIME)");
            Run(connection, "CREATE TEMP TABLE sys_dm_exec_connections (session_id INTEGER, connect_time DATETIME, net_transport TEXT, client_net_address TEXT, client_tcp_port INTEGER)");
            foreach (var s in All.Values.ToList())
            {
                // memory_usage: SQLite keeps no memory figure per connection.
                Run(connection, "INSERT INTO sys_dm_exec_sessions VALUES (@p0, @p1, @p2, @p3, @p4, 'sleeping', @p5, @p6, 0, @p7, @p8, @p9, @p10, @p11)",
                    s.Id, Time(s.LoginTime), s.HostName, s.ProgramName, s.LoginName, s.DatabaseId, s.CpuTime, s.Reads, s.Writes, s.LogicalReads, Time(s.LastRequestStart), Time(s.LastRequestEnd));
                Run(connection, "INSERT INTO sys_dm_exec_connections VALUES (@p0, @p1, 'TCP', @p2, @p3)", s.Id, Time(s.LoginTime), s.ClientAddress, s.ClientPort);
            }
        }

        private static string Time(DateTime value)
        {
            return value.ToString(SqlFunctions.DateFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void Run(SqliteConnection connection, string sql, params object[] values)
        {
            using (var command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++) command.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
                command.ExecuteNonQuery();
            }
        }
    }
}
