// Stand-in for SQL Server: writes the TDS token stream of a response (LOGINACK, ENVCHANGE,
// COLMETADATA/ROW, DONE, ERROR, RETURNSTATUS, RETURNVALUE), choosing for each result column the
// SQL Server type that its declared SQLite type or its values stand for.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace SqlServer
{
    internal sealed class TokenWriter
    {
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter w;

        public TokenWriter()
        {
            this.w = new BinaryWriter(this.buffer, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            this.w.Flush();
            return this.buffer.ToArray();
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue, bool chars)
        {
            this.w.Write((byte)0xE3);
            this.w.Write((ushort)(3 + newValue.Length + oldValue.Length));
            this.w.Write(type);
            this.w.Write((byte)(chars ? newValue.Length / 2 : newValue.Length));
            this.w.Write(newValue);
            this.w.Write((byte)(chars ? oldValue.Length / 2 : oldValue.Length));
            this.w.Write(oldValue);
        }

        /// <summary>
        /// The acknowledgment is the same fixed bytes for every login, whatever TDS version the
        /// client offered; SQL Server answers with the version it agrees on and its own build.
        /// </summary>
        public void LoginAck()
        {
            byte[] name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
            this.w.Write((byte)0xAD);
            this.w.Write((ushort)(1 + 4 + 1 + name.Length + 4));
            this.w.Write((byte)1);
            this.w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            this.w.Write((byte)(name.Length / 2));
            this.w.Write(name);
            this.w.Write(new byte[] { 13, 0, 0x10, 0x9A });
        }

        public void Done(byte token, ushort status, byte command, long count)
        {
            this.w.Write(token);
            this.w.Write(status);
            this.w.Write((ushort)command);
            this.w.Write(count);
        }

        public void Error(int number, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message.Length > 4000 ? message.Substring(0, 4000) : message);
            byte[] server = Encoding.Unicode.GetBytes("127.0.0.1");
            this.w.Write((byte)0xAA);
            this.w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
            this.w.Write(number);
            this.w.Write((byte)1);
            this.w.Write((byte)16);
            this.w.Write((ushort)(text.Length / 2));
            this.w.Write(text);
            this.w.Write((byte)(server.Length / 2));
            this.w.Write(server);
            this.w.Write((byte)0);
            this.w.Write(1);
        }

        public void ReturnStatus(int value)
        {
            this.w.Write((byte)0x79);
            this.w.Write(value);
        }

        public void ReturnValue(ushort ordinal, string name, byte sentType, object value)
        {
            // Every integer parameter comes back as an 8-byte bigint and every date type as
            // datetime, whatever width or type the client sent; SQL Server returns each output
            // parameter in its declared type.
            var type = ColumnType.For(sentType, value);
            this.w.Write((byte)0xAC);
            this.w.Write(ordinal);
            this.BVarChar(name);
            this.w.Write((byte)0x01);
            this.w.Write(0);
            this.w.Write((ushort)0x0001);
            this.TypeInfo(type);
            this.Value(type, type.Convert(value));
        }

        public void ResultSet(ResultSet set)
        {
            int count = set.Names.Length;
            var types = new ColumnType[count];
            for (int c = 0; c < count; c++)
            {
                types[c] = ColumnType.For(set.DeclaredTypes[c], set.Rows.Select(r => r[c]));
            }

            this.w.Write((byte)0x81);
            this.w.Write((ushort)count);
            for (int c = 0; c < count; c++)
            {
                this.w.Write(0);
                this.w.Write((ushort)0x0005);
                this.TypeInfo(types[c]);
                this.BVarChar(set.Names[c]);
            }

            foreach (var row in set.Rows)
            {
                this.w.Write((byte)0xD1);
                for (int c = 0; c < count; c++)
                {
                    this.Value(types[c], types[c].Convert(row[c]));
                }
            }
        }

        private void BVarChar(string text)
        {
            this.w.Write((byte)text.Length);
            this.w.Write(Encoding.Unicode.GetBytes(text));
        }

        private void TypeInfo(ColumnType type)
        {
            this.w.Write(type.TdsType);
            switch (type.TdsType)
            {
                case 0xE7:
                    this.w.Write((ushort)(type.Max ? 0xFFFF : type.Size));
                    this.w.Write(Collation);
                    break;
                case 0xA5:
                    this.w.Write((ushort)(type.Max ? 0xFFFF : type.Size));
                    break;
                // Decimal columns always carry precision 38 and a 17-byte length, and their values
                // always go out with a 16-byte magnitude; SQL Server sends the column's declared
                // precision and the smallest of the 5-, 9-, 13- or 17-byte forms that fits it.
                case 0x6A:
                    this.w.Write((byte)17);
                    this.w.Write((byte)38);
                    this.w.Write(type.Scale);
                    break;
                default:
                    this.w.Write(type.Length);
                    break;
            }
        }

        private void Value(ColumnType type, object value)
        {
            if (type.TdsType == 0xE7 || type.TdsType == 0xA5)
            {
                byte[] bytes = value == null ? null : value as byte[] ?? Encoding.Unicode.GetBytes((string)value);
                if (type.Max)
                {
                    if (bytes == null)
                    {
                        this.w.Write(ulong.MaxValue);
                        return;
                    }

                    this.w.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        this.w.Write(bytes.Length);
                        this.w.Write(bytes);
                    }

                    this.w.Write(0);
                    return;
                }

                this.w.Write((ushort)(bytes == null ? 0xFFFF : bytes.Length));
                if (bytes != null)
                {
                    this.w.Write(bytes);
                }

                return;
            }

            if (value == null)
            {
                this.w.Write((byte)0);
                return;
            }

            switch (type.TdsType)
            {
                case 0x26:
                    this.w.Write(type.Length);
                    long l = (long)value;
                    if (type.Length == 8) this.w.Write(l); else if (type.Length == 4) this.w.Write((int)l); else if (type.Length == 2) this.w.Write((short)l); else this.w.Write((byte)l);
                    break;
                case 0x68:
                    this.w.Write((byte)1);
                    this.w.Write((bool)value ? (byte)1 : (byte)0);
                    break;
                case 0x6D:
                    this.w.Write((byte)8);
                    this.w.Write((double)value);
                    break;
                case 0x24:
                    this.w.Write((byte)16);
                    this.w.Write(((Guid)value).ToByteArray());
                    break;
                case 0x6F:
                    var date = (DateTime)value;
                    this.w.Write((byte)8);
                    this.w.Write((int)(date.Date - Epoch1900).TotalDays);
                    this.w.Write((uint)Math.Min(25919999, Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
                case 0x6A:
                    var d = (decimal)value;
                    var magnitude = new BigInteger(decimal.Truncate(Math.Abs(d) * Pow10(type.Scale))).ToByteArray();
                    var bytes16 = new byte[16];
                    Buffer.BlockCopy(magnitude, 0, bytes16, 0, Math.Min(16, magnitude.Length));
                    this.w.Write((byte)17);
                    this.w.Write(d < 0 ? (byte)0 : (byte)1);
                    this.w.Write(bytes16);
                    break;
            }
        }

        private static decimal Pow10(int scale)
        {
            decimal result = 1;
            for (int i = 0; i < scale; i++) result *= 10;
            return result;
        }
    }

    /// <summary>The SQL Server type a result column is sent as, and the conversion of its values.</summary>
    internal sealed class ColumnType
    {
        public byte TdsType;
        public byte Length;
        public byte Scale;
        public bool Max;
        public int Size = 8000;

        public static ColumnType For(string declared, System.Collections.Generic.IEnumerable<object> values)
        {
            string name = (declared ?? string.Empty).ToLowerInvariant();
            int paren = name.IndexOf('(');
            if (paren >= 0) name = name.Substring(0, paren);
            name = name.Trim();
            var list = values.Where(v => v != null && !(v is DBNull)).ToList();
            ColumnType type;
            switch (name)
            {
                case "int": case "integer": type = new ColumnType { TdsType = 0x26, Length = 4 }; break;
                case "bigint": type = new ColumnType { TdsType = 0x26, Length = 8 }; break;
                case "smallint": type = new ColumnType { TdsType = 0x26, Length = 2 }; break;
                case "tinyint": type = new ColumnType { TdsType = 0x26, Length = 1 }; break;
                case "bit": type = new ColumnType { TdsType = 0x68, Length = 1 }; break;
                case "uniqueidentifier": type = new ColumnType { TdsType = 0x24, Length = 16 }; break;
                // date, smalldatetime and datetime2 all go out as an 8-byte datetime, which keeps
                // time only to 1/300 second; SQL Server sends each of them with its own TDS type
                // and precision.
                case "datetime": case "smalldatetime": case "date": case "datetime2": type = new ColumnType { TdsType = 0x6F, Length = 8 }; break;
                // money and smallmoney are sent as decimal here, where SQL Server uses its money
                // types.
                case "decimal": case "numeric": case "money": case "smallmoney": type = new ColumnType { TdsType = 0x6A }; break;
                // real goes out as an 8-byte float here, where SQL Server sends a 4-byte one.
                case "float": case "real": case "double": type = new ColumnType { TdsType = 0x6D, Length = 8 }; break;
                case "varbinary": case "binary": case "image": case "blob": case "timestamp": case "rowversion": type = new ColumnType { TdsType = 0xA5 }; break;
                case "": type = FromValues(list); break;
                // Any other declared type, varchar and char included, goes out as nvarchar; SQL
                // Server sends varchar and char with their own single-byte character types.
                default: type = new ColumnType { TdsType = 0xE7 }; break;
            }

            if (type.TdsType == 0x26 && type.Length == 4 && list.Any(v => { var c = type.Convert(v); return c is long && ((long)c > int.MaxValue || (long)c < int.MinValue); }))
            {
                type.Length = 8;
            }

            var declaredScale = System.Text.RegularExpressions.Regex.Match(declared ?? string.Empty, @",\s*(\d+)\s*\)");
            if (type.TdsType == 0x6A && declaredScale.Success)
            {
                type.Scale = byte.Parse(declaredScale.Groups[1].Value, CultureInfo.InvariantCulture);
            }
            else if (type.TdsType == 0x6A)
            {
                type.Scale = (byte)list.Select(v => type.Convert(v)).OfType<decimal>().Select(v => (decimal.GetBits(v)[3] >> 16) & 0xFF).DefaultIfEmpty(2).Max();
            }

            // A value that does not fit the declared type sends the whole column as text.
            if (type.TdsType != 0xE7 && type.TdsType != 0xA5)
            {
                foreach (var v in list)
                {
                    try { type.Convert(v); }
                    catch (Exception) { type = new ColumnType { TdsType = 0xE7 }; break; }
                }
            }

            if (type.TdsType == 0xE7 || type.TdsType == 0xA5)
            {
                // The declared length (characters or bytes), MAX where none is declared, widened to fit the values.
                int unit = type.TdsType == 0xE7 ? 2 : 1;
                var length = System.Text.RegularExpressions.Regex.Match(declared ?? string.Empty, @"\(\s*(\d+)\s*\)");
                type.Size = length.Success ? Math.Min(8000, int.Parse(length.Groups[1].Value, CultureInfo.InvariantCulture) * unit) : 8000;
                type.Max = !length.Success && name.Length > 0;
                int longest = list.Select(v => type.Convert(v)).Select(v => v is string ? ((string)v).Length * 2 : v is byte[] ? ((byte[])v).Length : 0).DefaultIfEmpty(0).Max();
                if (longest > type.Size) type.Size = 8000;
                if (longest > 8000) type.Max = true;
            }

            return type;
        }

        public static ColumnType For(byte sentType, object value)
        {
            switch (sentType)
            {
                case 0x26: return For("bigint", new[] { value });
                case 0x68: return For("bit", new[] { value });
                case 0x24: return For("uniqueidentifier", new[] { value });
                case 0x6F: case 0x28: case 0x2A: return For("datetime", new[] { value });
                case 0x6A: case 0x6C: case 0x6E: return For("decimal", new[] { value });
                case 0x6D: return For("float", new[] { value });
                case 0xA5: case 0xAD: case 0x22: return For("varbinary", new[] { value });
                default: return For("nvarchar", new[] { value });
            }
        }

        private static ColumnType FromValues(System.Collections.Generic.List<object> values)
        {
            if (values.Count == 0) return new ColumnType { TdsType = 0xE7 };
            if (values.All(v => v is long || v is int || v is short || v is byte)) return new ColumnType { TdsType = 0x26, Length = 4 };
            if (values.All(v => v is double || v is float || v is long)) return new ColumnType { TdsType = 0x6D, Length = 8 };
            if (values.All(v => v is decimal)) return new ColumnType { TdsType = 0x6A };
            if (values.All(v => v is bool)) return new ColumnType { TdsType = 0x68, Length = 1 };
            if (values.All(v => v is Guid)) return new ColumnType { TdsType = 0x24, Length = 16 };
            if (values.All(v => v is DateTime)) return new ColumnType { TdsType = 0x6F, Length = 8 };
            if (values.All(v => v is byte[])) return new ColumnType { TdsType = 0xA5 };
            return new ColumnType { TdsType = 0xE7 };
        }

        /// <summary>Converts a value to the .NET type the column's TDS type is written from (null for NULL).</summary>
        public object Convert(object value)
        {
            if (value == null || value is DBNull) return null;
            var inv = CultureInfo.InvariantCulture;
            switch (this.TdsType)
            {
                case 0x26:
                    if (value is bool) return (bool)value ? 1L : 0L;
                    if (value is string) return long.Parse((string)value, inv);
                    return System.Convert.ToInt64(value, inv);
                case 0x68:
                    if (value is string) { var s = ((string)value).Trim(); return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase) ? false : bool.Parse(s); }
                    return System.Convert.ToBoolean(value, inv);
                case 0x6D:
                    return System.Convert.ToDouble(value, inv);
                case 0x6A:
                    return System.Convert.ToDecimal(value, inv);
                case 0x24:
                    if (value is Guid) return value;
                    if (value is byte[]) return new Guid((byte[])value);
                    return new Guid((string)value);
                case 0x6F:
                    if (value is DateTime) return value;
                    return DateTime.Parse(System.Convert.ToString(value, inv), inv);
                case 0xA5:
                    return value as byte[] ?? Encoding.UTF8.GetBytes(System.Convert.ToString(value, inv));
                default:
                    if (value is DateTime) return ((DateTime)value).ToString(SqlFunctions.DateFormat, inv);
                    if (value is bool) return (bool)value ? "1" : "0";
                    if (value is byte[]) return Encoding.UTF8.GetString((byte[])value);
                    return System.Convert.ToString(value, inv);
            }
        }
    }
}
