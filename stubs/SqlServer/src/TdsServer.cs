// Stand-in for SQL Server (not the real server): a listener on 127.0.0.1 that speaks the TDS
// protocol as System.Data.SqlClient sends it (pre-login without encryption, login7, SQL batches,
// RPC requests such as sp_executesql, transaction manager requests, attention) and hands every
// statement to SqlEngine, which runs it on SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    /// <summary>Accepts TDS connections and serves each one on its own thread.</summary>
    public sealed class TdsServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string databaseFile;
        private int sessionIds = 50;

        public TdsServer(int port, string databaseFile)
        {
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.databaseFile = databaseFile;
        }

        public int Port { get; private set; }

        public void Start()
        {
            this.listener.Start();
            this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            new Thread(this.AcceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = this.listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                var session = new TdsSession(client, this.databaseFile, Interlocked.Increment(ref this.sessionIds));
                new Thread(session.Run) { IsBackground = true, Name = "tds-session" }.Start();
            }
        }

        public void Dispose()
        {
            this.listener.Stop();
        }
    }

    /// <summary>One client connection: reads TDS messages and answers them.</summary>
    internal sealed class TdsSession : IResultSink
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, BulkLoad = 0x07, TransactionManager = 0x0E;
        private static readonly string[] ProcNames = { null, "sp_cursor", "sp_cursoropen", "sp_cursorprepare", "sp_cursorexecute", "sp_cursorprepexec", "sp_cursorunprepare", "sp_cursorfetch", "sp_cursoroption", "sp_cursorclose", "sp_executesql", "sp_prepare", "sp_execute", "sp_prepexec", "sp_prepexecrpc", "sp_unprepare" };

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly string databaseFile;
        private readonly int spid;
        private SqlEngine engine;
        private int packetSize = 4096;
        private TokenWriter tokens;
        private bool inProc;

        public TdsSession(TcpClient client, string databaseFile, int spid)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.databaseFile = databaseFile;
            this.spid = spid;
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while (this.ReadMessage(out type, out status, out message))
                {
                    this.tokens = new TokenWriter();
                    if (this.engine != null && (status & 0x08) != 0)
                    {
                        this.engine.ResetSession();
                    }

                    Session session;
                    if (Sessions.All.TryGetValue(this.spid, out session)) session.LastRequestStart = DateTime.Now;
                    switch (type)
                    {
                        case PreLogin: this.Send(BuildPreLoginResponse()); continue;
                        case Login7: this.HandleLogin(message); break;
                        case SqlBatch: this.HandleBatch(message); break;
                        case Rpc: this.HandleRpc(message); break;
                        case TransactionManager: this.HandleTransaction(message); break;
                        case BulkLoad: this.HandleBulkLoad(message); break;
                        case Attention: this.tokens.Done(0xFD, 0x0020, 0, 0); break;
                        default: this.Fail(new SqlFault(50000, "TDS message type " + type + " is not supported by the SQL Server stand-in.")); break;
                    }

                    if (session != null)
                    {
                        session.LastRequestEnd = DateTime.Now;
                        // CpuTime here grows by the wall-clock time each request took, in
                        // milliseconds, counting waits as well as work; SQL Server reports only
                        // the processor time the session used.
                        session.CpuTime += (long)(session.LastRequestEnd - session.LastRequestStart).TotalMilliseconds;
                    }

                    this.Send(this.tokens.ToArray());
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("SqlServer stand-in session " + this.spid + ": " + ex);
            }
            finally
            {
                if (this.engine != null)
                {
                    this.engine.Dispose();
                }

                Session ended;
                Sessions.All.TryRemove(this.spid, out ended);
                this.client.Close();
            }
        }

        private bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = 0;
            status = 0;
            byte first = 0;
            bool started = false;
            while (true)
            {
                if (!this.ReadExactly(header, 8))
                {
                    message = null;
                    return false;
                }

                type = header[0];
                if (!started)
                {
                    first = header[1];
                    started = true;
                }

                int length = (header[2] << 8) | header[3];
                var data = new byte[length - 8];
                if (!this.ReadExactly(data, data.Length))
                {
                    message = null;
                    return false;
                }

                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0)
                {
                    status = first;
                    message = body.ToArray();
                    return true;
                }
            }
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = this.stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }

                read += n;
            }

            return true;
        }

        private void Send(byte[] payload)
        {
            int chunk = this.packetSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(chunk, payload.Length - offset);
                bool last = offset + length >= payload.Length;
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[4] = (byte)(this.spid >> 8);
                packet[5] = (byte)this.spid;
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, length);
                this.stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < payload.Length);
            this.stream.Flush();
        }

        /// <summary>
        /// ENCRYPTION is answered with NOT_SUP, so this stub never switches the connection to TLS,
        /// not even for the login packet. SQL Server can encrypt the login or the whole connection,
        /// and clients that require encryption will not connect to this stub.
        /// </summary>
        private static byte[] BuildPreLoginResponse()
        {
            // Options: VERSION (6 bytes), ENCRYPTION (NOT_SUP), INSTOPT, THREADID (empty), MARS (off).
            byte[][] values = { new byte[] { 13, 0, 0x10, 0x9A, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var result = new MemoryStream();
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                result.WriteByte((byte)i);
                result.WriteByte((byte)(offset >> 8));
                result.WriteByte((byte)offset);
                result.WriteByte(0);
                result.WriteByte((byte)values[i].Length);
                offset += values[i].Length;
            }

            result.WriteByte(0xFF);
            foreach (var value in values)
            {
                result.Write(value, 0, value.Length);
            }

            return result.ToArray();
        }

        private void HandleLogin(byte[] login)
        {
            // The stub never checks the login name or password in the login packet, so any
            // credentials succeed. SQL Server checks them and rejects a failed login with error
            // 18456.
            int requested = BitConverter.ToInt32(login, 8);
            string database = ReadLoginString(login, 68);
            if (string.IsNullOrEmpty(database))
            {
                database = "master";
            }

            this.engine = new SqlEngine(this.databaseFile, this.spid);
            var remote = (IPEndPoint)this.client.Client.RemoteEndPoint;
            // Any database name the client asks for is accepted without checking that it exists.
            // Every database other than master gets id 5. SQL Server refuses a database it does
            // not have and gives each database its own id.
            Sessions.All[this.spid] = new Session
            {
                Id = this.spid,
                HostName = ReadLoginString(login, 36),
                LoginName = ReadLoginString(login, 40),
                ProgramName = ReadLoginString(login, 48),
                ClientAddress = remote.Address.ToString(),
                ClientPort = remote.Port,
                DatabaseId = database == "master" ? 1 : 5,
            };
            this.tokens.EnvChange(1, Encoding.Unicode.GetBytes(database), Encoding.Unicode.GetBytes("master"), true);
            this.tokens.EnvChange(7, TokenWriter.Collation, new byte[0], false);
            this.tokens.EnvChange(2, Encoding.Unicode.GetBytes("us_english"), new byte[0], true);
            this.tokens.LoginAck();
            if (requested >= 512 && requested <= 32767)
            {
                this.tokens.EnvChange(4, Encoding.Unicode.GetBytes(requested.ToString()), Encoding.Unicode.GetBytes("4096"), true);
            }

            this.tokens.Done(0xFD, 0, 0, 0);
            if (requested >= 512 && requested <= 32767)
            {
                this.packetSize = requested;
            }
        }

        private static string ReadLoginString(byte[] login, int position)
        {
            int offset = BitConverter.ToUInt16(login, position);
            int length = BitConverter.ToUInt16(login, position + 2);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        private static int SkipAllHeaders(byte[] message)
        {
            // ALL_HEADERS (transaction descriptor, outstanding requests) precede the request.
            return message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
        }

        private void HandleBatch(byte[] message)
        {
            int start = SkipAllHeaders(message);
            string text = Encoding.Unicode.GetString(message, start, message.Length - start);
            this.inProc = false;
            try
            {
                this.engine.Execute(text, new Dictionary<string, object>(), this);
                this.tokens.Done(0xFD, 0, 0, 0);
            }
            catch (SqlFault fault)
            {
                this.Fail(fault);
            }
        }

        /// <summary>
        /// One RPC, or several that a batching client (a data adapter's UpdateBatchSize) sends in one
        /// request, each after a 0xFF (0x80 before TDS 7.2) separator: each gets its own DONEPROC, all
        /// but the last with DONE_MORE.
        /// </summary>
        private void HandleRpc(byte[] message)
        {
            var reader = new TdsReader(message, SkipAllHeaders(message));
            while (true)
            {
                int nameLength = reader.UInt16();
                string procName = nameLength == 0xFFFF ? ProcName(reader.UInt16()) : reader.Chars(nameLength);
                reader.UInt16();
                var parameters = new List<RpcParameter>();
                while (reader.Position < message.Length && message[reader.Position] != 0x80 && message[reader.Position] != 0xFF)
                {
                    parameters.Add(reader.Parameter());
                }

                bool last = reader.Position >= message.Length;
                this.ExecuteRpc(procName, parameters, last ? (ushort)0 : (ushort)0x0001);
                if (last)
                {
                    return;
                }

                reader.Byte();
            }
        }

        private void ExecuteRpc(string procName, List<RpcParameter> parameters, ushort more)
        {
            this.inProc = true;
            try
            {
                bool executeSql = string.Equals(procName, "sp_executesql", StringComparison.OrdinalIgnoreCase);
                int first = executeSql ? 2 : 0;
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = first; i < parameters.Count; i++)
                {
                    values[parameters[i].Name] = parameters[i].Value;
                }

                var variables = executeSql && parameters.Count > 0
                    ? this.engine.Execute(Convert.ToString(parameters[0].Value), values, this)
                    : this.engine.ExecuteProcedure(procName, values, this);
                this.tokens.ReturnStatus(0);
                for (int i = first; i < parameters.Count; i++)
                {
                    if (parameters[i].Output)
                    {
                        object value;
                        variables.TryGetValue(parameters[i].Name.ToLowerInvariant(), out value);
                        this.tokens.ReturnValue((ushort)i, parameters[i].Name, parameters[i].TdsType, value);
                    }
                }

                this.tokens.Done(0xFE, more, 0, 0);
            }
            catch (SqlFault fault)
            {
                this.Fail(fault, more);
            }
        }

        /// <summary>The rows SqlBulkCopy sends after its INSERT BULK statement: COLMETADATA, ROW tokens, DONE.</summary>
        private void HandleBulkLoad(byte[] message)
        {
            var reader = new TdsReader(message, 0);
            var types = new List<TdsType>();
            var rows = new List<object[]>();
            this.inProc = false;
            try
            {
                while (reader.Position < message.Length)
                {
                    byte token = reader.Byte();
                    if (token == 0x81)
                    {
                        int count = reader.UInt16();
                        for (int i = 0; i < count && count != 0xFFFF; i++)
                        {
                            reader.Int32();
                            reader.UInt16();
                            var type = reader.TypeInfo();
                            if (type.Type == 0x63 || type.Type == 0x23 || type.Type == 0x22)
                            {
                                for (int parts = reader.Byte(); parts > 0; parts--) reader.Chars(reader.UInt16());
                            }

                            reader.Chars(reader.Byte());
                            types.Add(type);
                        }
                    }
                    else if (token == 0xD1)
                    {
                        var row = new object[types.Count];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.Value(types[i]);
                        rows.Add(row);
                    }
                    else
                    {
                        break;
                    }
                }

                long inserted = this.engine.BulkInsert(rows);
                this.tokens.Done(0xFD, 0x0010, 0xC3, inserted);
            }
            catch (SqlFault fault)
            {
                this.Fail(fault);
            }
        }

        private static string ProcName(int id)
        {
            return id < ProcNames.Length ? ProcNames[id] : "procedure " + id;
        }

        private void HandleTransaction(byte[] message)
        {
            var reader = new TdsReader(message, SkipAllHeaders(message));
            int request = reader.UInt16();
            this.inProc = false;
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SQLSERVER_TRACE")))
            {
                Console.Error.WriteLine("[" + this.spid + "] transaction manager request " + request);
            }

            try
            {
                switch (request)
                {
                    case 5: this.engine.BeginTransaction(this); break;
                    case 7: this.engine.CommitTransaction(this); break;
                    case 8:
                        int nameLength = reader.Byte();
                        this.engine.RollbackTransaction(nameLength > 0 ? reader.Chars(nameLength) : null, this);
                        break;
                    case 9: this.engine.SaveTransaction(reader.Chars(reader.Byte())); break;
                    // Only begin (5), commit (7), rollback (8) and save (9) are handled. Every
                    // other transaction manager request fails with 8509, including those that
                    // enlist in, promote or export a distributed transaction. SQL Server supports
                    // these through the distributed transaction coordinator.
                    default: throw new SqlFault(8509, "Distributed transactions are not supported by the SQL Server stand-in.");
                }

                this.tokens.Done(0xFD, 0, 0, 0);
            }
            catch (SqlFault fault)
            {
                this.Fail(fault);
            }
        }

        private void Fail(SqlFault fault, ushort more = 0)
        {
            Console.Error.WriteLine("SqlServer stand-in: error " + fault.Number + ": " + fault.Message);
            this.tokens.Error(fault.Number, fault.Message);
            this.tokens.Done(this.inProc ? (byte)0xFE : (byte)0xFD, (ushort)(0x0002 | more), 0, 0);
        }

        void IResultSink.Result(ResultSet set)
        {
            this.tokens.ResultSet(set);
        }

        void IResultSink.Done(byte command, long count, bool hasCount)
        {
            this.tokens.Done(this.inProc ? (byte)0xFF : (byte)0xFD, (ushort)(0x0001 | (hasCount ? 0x0010 : 0)), command, count);
        }

        void IResultSink.EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            this.tokens.EnvChange(type, newValue, oldValue, false);
        }
    }

    /// <summary>An RPC parameter as the client sent it.</summary>
    internal sealed class RpcParameter
    {
        public string Name;
        public bool Output;
        public byte TdsType;
        public object Value;
    }

    internal sealed class TdsType
    {
        public byte Type;
        public int Length;
        public byte Scale;
        public string TypeName;
    }

    /// <summary>Reads the little-endian values of an RPC request or a bulk load.</summary>
    internal sealed class TdsReader
    {
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private readonly byte[] data;

        public TdsReader(byte[] data, int position)
        {
            this.data = data;
            this.Position = position;
        }

        public int Position { get; private set; }

        public byte Byte() { return this.data[this.Position++]; }

        public int UInt16() { int v = BitConverter.ToUInt16(this.data, this.Position); this.Position += 2; return v; }

        public int Int32() { int v = BitConverter.ToInt32(this.data, this.Position); this.Position += 4; return v; }

        public byte[] Bytes(int count)
        {
            var result = new byte[count];
            Buffer.BlockCopy(this.data, this.Position, result, 0, count);
            this.Position += count;
            return result;
        }

        public string Chars(int count) { return Encoding.Unicode.GetString(this.Bytes(count * 2)); }

        public RpcParameter Parameter()
        {
            var p = new RpcParameter { Name = this.Chars(this.Byte()) };
            p.Output = (this.Byte() & 0x01) != 0;
            var type = this.TypeInfo();
            p.TdsType = type.Type;
            p.Value = this.Value(type);
            return p;
        }

        /// <summary>TYPE_INFO: the type byte and the length, scale and collation that follow it.</summary>
        public TdsType TypeInfo()
        {
            var t = new TdsType { Type = this.Byte() };
            switch (t.Type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.Length = this.Byte(); break;
                case 0x6A: case 0x6C: t.Length = this.Byte(); this.Byte(); t.Scale = this.Byte(); break;
                case 0x29: case 0x2A: case 0x2B: t.Scale = this.Byte(); break;
                case 0x28: break;
                // The five collation bytes are skipped, and VARCHAR, CHAR and TEXT values are
                // later decoded with the machine's default encoding. SQL Server decodes them with
                // the code page of the collation that was sent.
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: t.Length = this.UInt16(); this.Bytes(5); break;
                case 0xA5: case 0xAD: t.Length = this.UInt16(); break;
                case 0x63: case 0x23: t.Length = this.Int32(); this.Bytes(5); break;
                case 0x22: t.Length = this.Int32(); break;
                // Only untyped XML is accepted. SQL Server also takes XML parameters bound to a
                // schema collection.
                case 0xF1: if (this.Byte() != 0) throw new SqlFault(50000, "Typed XML is not supported."); t.Length = 0xFFFF; break;
                case 0xF3: this.Chars(this.Byte()); this.Chars(this.Byte()); t.TypeName = this.Chars(this.Byte()); break;
                default: throw new SqlFault(50000, "TDS type 0x" + t.Type.ToString("X2") + " is not supported by the SQL Server stand-in.");
            }

            return t;
        }

        /// <summary>A value of the given type, as it follows in an RPC parameter or a bulk load row.</summary>
        public object Value(TdsType type)
        {
            switch (type.Type)
            {
                case 0x26: // INTN
                    { int n = this.Byte(); return n == 0 ? null : (object)ToLong(this.Bytes(n)); }
                case 0x68: // BITN
                    { int n = this.Byte(); return n == 0 ? null : (object)(this.Byte() != 0); }
                case 0x6D: // FLTN
                    { int n = this.Byte(); if (n == 0) return null; var b = this.Bytes(n); return n == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0); }
                case 0x6E: // MONEYN
                    {
                        int n = this.Byte(); if (n == 0) return null;
                        if (n == 4) return this.Int32() / 10000m;
                        long hi = this.Int32(); long lo = (uint)this.Int32();
                        return ((hi << 32) | lo) / 10000m;
                    }
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                    {
                        int n = this.Byte(); if (n == 0) return null;
                        bool positive = this.Byte() == 1;
                        var m = new byte[16];
                        Buffer.BlockCopy(this.Bytes(n - 1), 0, m, 0, n - 1);
                        return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), !positive, type.Scale);
                    }
                case 0x6F: // DATETIMN
                    {
                        int n = this.Byte(); if (n == 0) return null;
                        if (n == 4) { int days = this.UInt16(); return Epoch1900.AddDays(days).AddMinutes(this.UInt16()); }
                        int d = this.Int32(); uint ticks = (uint)this.Int32();
                        return Epoch1900.AddDays(d).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
                    }
                case 0x28: // DATEN
                    { int n = this.Byte(); return n == 0 ? null : (object)DateTime.MinValue.AddDays(ToLong(this.Bytes(3))); }
                case 0x29: case 0x2A: case 0x2B: // TIMEN, DATETIME2N, DATETIMEOFFSETN
                    {
                        int n = this.Byte(); if (n == 0) return null;
                        int timeLength = type.Scale <= 2 ? 3 : type.Scale <= 4 ? 4 : 5;
                        long time = ToLong(this.Bytes(timeLength));
                        for (int i = type.Scale; i < 7; i++) time *= 10;
                        if (type.Type == 0x29) return new TimeSpan(time);
                        var value = DateTime.MinValue.AddDays(ToLong(this.Bytes(3))).AddTicks(time);
                        // The value leaves as a local DateTime and its offset is not kept. SQL
                        // Server stores a datetimeoffset with its offset.
                        if (type.Type == 0x2B) { short offset = (short)this.UInt16(); return new DateTimeOffset(value.AddMinutes(offset).Ticks, TimeSpan.FromMinutes(offset)).LocalDateTime; }
                        return value;
                    }
                case 0x24: // GUID
                    { int n = this.Byte(); return n == 0 ? null : (object)new Guid(this.Bytes(16)); }
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: // NVARCHAR, VARCHAR, NCHAR, CHAR
                    {
                        byte[] b = type.Length == 0xFFFF ? this.Plp() : this.ShortBytes();
                        if (b == null) return null;
                        return type.Type == 0xE7 || type.Type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Default.GetString(b);
                    }
                case 0xA5: case 0xAD: // VARBINARY, BINARY
                    return type.Length == 0xFFFF ? this.Plp() : this.ShortBytes();
                case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
                    {
                        int n = this.Int32(); if (n == -1) return null;
                        var b = this.Bytes(n);
                        return type.Type == 0x63 ? Encoding.Unicode.GetString(b) : type.Type == 0x23 ? (object)Encoding.Default.GetString(b) : b;
                    }
                case 0xF3: // table-valued parameter: column metadata, optional order tokens, rows
                    {
                        var table = new TableValue { TypeName = type.TypeName };
                        var columns = new List<TdsType>();
                        int count = this.UInt16();
                        for (int i = 0; i < count && count != 0xFFFF; i++)
                        {
                            this.Int32();
                            this.UInt16();
                            columns.Add(this.TypeInfo());
                            this.Chars(this.Byte());
                        }

                        for (byte token = this.Byte(); token != 0; token = this.Byte())
                        {
                            int entries = this.UInt16();
                            this.Bytes(entries * (token == 0x10 ? 3 : 2));
                        }

                        while (this.Byte() == 0x01)
                        {
                            table.Rows.Add(columns.Select(c => this.Value(c)).ToArray());
                        }

                        return table;
                    }
                default: // XML
                    { var b = this.Plp(); return b == null ? null : Encoding.Unicode.GetString(b); }
            }
        }

        private byte[] ShortBytes()
        {
            int n = this.UInt16();
            return n == 0xFFFF ? null : this.Bytes(n);
        }

        private byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(this.data, this.Position);
            this.Position += 8;
            if (total == ulong.MaxValue)
            {
                return null;
            }

            var result = new MemoryStream();
            int chunk;
            while ((chunk = this.Int32()) != 0)
            {
                result.Write(this.data, this.Position, chunk);
                this.Position += chunk;
            }

            return result.ToArray();
        }

        private static long ToLong(byte[] b)
        {
            if (b.Length == 1) return b[0];
            if (b.Length == 2) return BitConverter.ToInt16(b, 0);
            if (b.Length == 4) return BitConverter.ToInt32(b, 0);
            if (b.Length == 8) return BitConverter.ToInt64(b, 0);
            long v = 0;
            for (int i = b.Length - 1; i >= 0; i--) v = (v << 8) | b[i];
            return v;
        }
    }
}
