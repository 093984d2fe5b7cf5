// Stand-in for SQL Server, which cannot be had here: a small TDS 7.4 server on loopback that
// Mono's System.Data.SqlClient talks to unchanged, handing the work to SQLite (Mono.Data.Sqlite).
// Each catalog is built afresh at start from its script beside the exe (<catalog>.sql); the
// few T-SQL forms the program sends that SQLite lacks are rewritten, values stay parameters.
// Procedures are rows of the table Procedures (Name, Params, Body): the body's statements run
// with the arguments bound, and the columns of its last SELECT fill the OUTPUT arguments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string folder = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + port);
            Directory.CreateDirectory(folder);
            var catalogs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string script in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.sql"))
            {
                string file = Path.Combine(folder, Path.GetFileNameWithoutExtension(script) + ".db");
                File.Delete(file);
                using (var db = new SqliteConnection("Data Source=" + file))
                using (var cmd = new SqliteCommand(File.ReadAllText(script), db))
                {
                    db.Open();
                    cmd.ExecuteNonQuery();
                }
                catalogs[Path.GetFileNameWithoutExtension(script)] = file;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + port + ", catalogs: " + string.Join(", ", catalogs.Keys));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                // Each connection gets its own thread, but Session.Run handles every batch and RPC
                // behind one static lock. Unlike SQL Server, two connections never run statements
                // at once, so there is no blocking or isolation to observe.
                new Thread(() => new Session(client, catalogs).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>Builds a TDS token stream.</summary>
    class TokenWriter
    {
        public readonly MemoryStream Stream = new MemoryStream();

        public TokenWriter B(int value) { Stream.WriteByte((byte)value); return this; }
        public TokenWriter Bytes(byte[] value) { Stream.Write(value, 0, value.Length); return this; }
        public TokenWriter U16(int value) { return Bytes(BitConverter.GetBytes((ushort)value)); }
        public TokenWriter U32(long value) { return Bytes(BitConverter.GetBytes((uint)value)); }
        public TokenWriter U64(long value) { return Bytes(BitConverter.GetBytes(value)); }
        public TokenWriter BVarChar(string value) { return B(value.Length).Bytes(Encoding.Unicode.GetBytes(value)); }
        public TokenWriter UsVarChar(string value) { return U16(value.Length).Bytes(Encoding.Unicode.GetBytes(value)); }

        /// <summary>A token with a USHORT length before its body.</summary>
        public TokenWriter Token(int token, Action<TokenWriter> body)
        {
            var inner = new TokenWriter();
            body(inner);
            return B(token).U16((int)inner.Stream.Length).Bytes(inner.Stream.ToArray());
        }

        public TokenWriter Done(int token, int status, long count)
        {
            return B(token).U16(status).U16(0).U64(count);
        }
    }

    /// <summary>Reads the values of an RPC request.</summary>
    class PayloadReader
    {
        readonly byte[] _data;
        public int Position;

        public PayloadReader(byte[] data) { _data = data; }

        public bool AtEnd { get { return Position >= _data.Length; } }
        public int B() { return _data[Position++]; }
        public int U16() { Position += 2; return BitConverter.ToUInt16(_data, Position - 2); }
        public long U32() { Position += 4; return BitConverter.ToUInt32(_data, Position - 4); }
        public long U64() { Position += 8; return BitConverter.ToInt64(_data, Position - 8); }
        public byte[] Bytes(long count) { var value = new byte[count]; Array.Copy(_data, Position, value, 0, count); Position += (int)count; return value; }
        public string BVarChar() { return Encoding.Unicode.GetString(Bytes(B() * 2)); }

        /// <summary>A partially length-prefixed (max) value: chunks until a zero length.</summary>
        byte[] Plp()
        {
            if (U64() == -1) return null;
            var value = new MemoryStream();
            for (long chunk = U32(); chunk != 0; chunk = U32())
                value.Write(Bytes(chunk), 0, (int)chunk);
            return value.ToArray();
        }

        /// <summary>TYPE_INFO and the value of one parameter; null for NULL.</summary>
        public object Value()
        {
            int type = B();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                    B();
                    byte[] raw = Bytes(B());
                    if (raw.Length == 0) return null;
                    if (type == 0x68) return raw[0] != 0;
                    if (type == 0x6D) return raw.Length == 4 ? BitConverter.ToSingle(raw, 0) : BitConverter.ToDouble(raw, 0);
                    if (type == 0x6F) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(raw, 0)).AddMilliseconds(BitConverter.ToUInt32(raw, 4) * 10 / 3.0);
                    return raw.Length == 8 ? BitConverter.ToInt64(raw, 0) : raw.Length == 4 ? BitConverter.ToInt32(raw, 0) : raw.Length == 2 ? BitConverter.ToInt16(raw, 0) : (long)raw[0];
                case 0xE7: case 0xA5: // NVARCHAR, BIGVARBINARY
                    int max = U16();
                    if (type == 0xE7) Bytes(5);
                    byte[] bytes = max == 0xFFFF ? Plp() : null;
                    if (max != 0xFFFF)
                    {
                        int length = U16();
                        bytes = length == 0xFFFF ? null : Bytes(length);
                    }
                    return bytes == null ? null : type == 0xE7 ? (object)Encoding.Unicode.GetString(bytes) : bytes;
                case 0x63: // NTEXT, for a statement over 4000 characters
                    U32();
                    Bytes(5);
                    long textLength = U32();
                    return textLength == 0xFFFFFFFF ? null : Encoding.Unicode.GetString(Bytes(textLength));
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }
    }

    /// <summary>What one statement gave: its columns and rows, or the rows it changed.</summary>
    class Result
    {
        public string[] Columns = new string[0];
        public List<object[]> Rows = new List<object[]>();
        public int Affected;
    }

    class Session
    {
        static readonly object Gate = new object();
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x05, 0x04, 0xD0, 0x00, 0x00 }; // Czech_CI_AS

        readonly TcpClient _client;
        readonly NetworkStream _stream;
        readonly Dictionary<string, string> _catalogs;
        SqliteConnection _db;
        string _database;

        public Session(TcpClient client, Dictionary<string, string> catalogs)
        {
            _client = client;
            _stream = client.GetStream();
            _catalogs = catalogs;
        }

        public void Run()
        {
            try
            {
                int type;
                byte[] payload;
                while ((payload = Receive(out type)) != null)
                {
                    var reply = new TokenWriter();
                    // Packet types other than pre-login, login, batch, RPC and attention get no
                    // reply. An attention gets a DONE with the attention bit but cancels nothing,
                    // since each request has already finished before the next packet is read.
                    if (type == 0x12)
                        PreLogin(reply);
                    else if (type == 0x10)
                        Login(payload, reply);
                    else if (type == 0x01 || type == 0x03)
                        lock (Gate)
                            Request(type, payload, reply);
                    else if (type == 0x06)
                        reply.Done(0xFD, 0x20, 0);
                    else
                        continue;
                    Send(reply.Stream.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (_db != null) _db.Dispose();
                _client.Close();
            }
        }

        /// <summary>One whole message: packets up to the one with the end-of-message bit.</summary>
        byte[] Receive(out int type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(header)) return null;
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(body)) return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
            return true;
        }

        /// <summary>Sends a reply (packet type 4) in packets of at most the packet size.</summary>
        void Send(byte[] data)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length >= data.Length;
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        static void PreLogin(TokenWriter reply)
        {
            // Option table (token, offset, length, big-endian), then the data: VERSION, ENCRYPTION
            // not supported, INSTOPT, THREADID, MARS off.
            int[][] options = { new[] { 0, 6 }, new[] { 1, 1 }, new[] { 2, 1 }, new[] { 3, 4 }, new[] { 4, 1 } };
            int offset = options.Length * 5 + 1;
            foreach (int[] option in options)
            {
                reply.B(option[0]).B(offset >> 8).B(offset).B(0).B(option[1]);
                offset += option[1];
            }
            // Encryption is answered as not supported (0x02), so the client must connect without
            // TLS, whereas SQL Server can negotiate it.
            reply.B(0xFF).Bytes(new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }).B(0x02).B(0).U32(0).B(0);
        }

        void Login(byte[] payload, TokenWriter reply)
        {
            // Only the database name is read from LOGIN7. User name and password are ignored and
            // any login is accepted, unlike SQL Server, which authenticates it.
            string database = Encoding.Unicode.GetString(payload, BitConverter.ToUInt16(payload, 68), BitConverter.ToUInt16(payload, 70) * 2);
            if (!_catalogs.ContainsKey(database))
            {
                Error(reply, 4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                return;
            }
            _database = database;
            _db = new SqliteConnection("Data Source=" + _catalogs[database]);
            _db.Open();
            foreach (var catalog in _catalogs.Where(c => !c.Key.Equals(database, StringComparison.OrdinalIgnoreCase)))
                Run("ATTACH DATABASE @file AS [" + catalog.Key + "]", new Dictionary<string, object> { { "@file", catalog.Value } });

            reply.Token(0xE3, t => t.B(1).BVarChar(database).BVarChar("master"));
            reply.Token(0xE3, t => t.B(7).B(5).Bytes(Collation).B(0));
            // The packet size is fixed at 4096 whatever the client asked for, whereas SQL Server
            // takes the size the client requests.
            reply.Token(0xE3, t => t.B(4).BVarChar(PacketSize.ToString()).BVarChar(PacketSize.ToString()));
            reply.Token(0xAD, t => t.B(1).Bytes(new byte[] { 0x74, 0, 0, 0x04 }).BVarChar("SQL Server stand-in").Bytes(new byte[] { 15, 0, 0x07, 0xD0 }));
            reply.Done(0xFD, 0, 0);
        }

        static void Error(TokenWriter reply, int number, string message)
        {
            reply.Token(0xAA, t => t.U32(number).B(1).B(16).UsVarChar(message).BVarChar("127.0.0.1").BVarChar("").U32(1));
            reply.Done(0xFD, 0x02, 0);
        }

        /// <summary>A SQL batch (type 1) or an sp_executesql call (type 3).</summary>
        void Request(int type, byte[] payload, TokenWriter reply)
        {
            try
            {
                var reader = new PayloadReader(payload);
                reader.Position = BitConverter.ToInt32(payload, 0); // past ALL_HEADERS
                var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                string sql;
                if (type == 0x01)
                    sql = Encoding.Unicode.GetString(payload, reader.Position, payload.Length - reader.Position);
                else
                {
                    int nameLength = reader.U16();
                    string procedure = nameLength == 0xFFFF ? "#" + reader.U16() : Encoding.Unicode.GetString(reader.Bytes(nameLength * 2));
                    // Only sp_executesql, by name or by procedure id 10, is accepted as an RPC.
                    // Any other procedure call fails here even if Procedures has a row for it.
                    if (procedure != "#10" && !procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                        throw new Exception("Could not find stored procedure '" + procedure + "'.");
                    reader.U16();
                    var values = new List<KeyValuePair<string, object>>();
                    while (!reader.AtEnd)
                    {
                        string name = reader.BVarChar();
                        reader.B();
                        values.Add(new KeyValuePair<string, object>(name, reader.Value()));
                    }
                    sql = (string)values[0].Value;
                    foreach (var value in values.Skip(2))
                        variables[value.Key] = value.Value;
                }

                List<Result> results = Batch(sql, variables);
                for (int i = 0; i < results.Count; i++)
                {
                    Write(results[i], reply);
                    bool last = i == results.Count - 1 && type == 0x01;
                    reply.Done(type == 0x03 ? 0xFF : 0xFD, 0x10 | (last ? 0 : 0x01), Math.Max(results[i].Rows.Count, results[i].Affected));
                }
                if (type == 0x03)
                    reply.B(0x79).U32(0).Done(0xFE, 0, 0);
                else if (results.Count == 0)
                    reply.Done(0xFD, 0, 0);
            }
            catch (Exception ex)
            {
                reply.Stream.SetLength(0);
                // Error numbers are only 50000 for an SQLite error and 2812 for anything else, not
                // the specific numbers SQL Server would raise.
                Error(reply, ex is SqliteException ? 50000 : 2812, ex.Message);
            }
        }

        /// <summary>
        /// Runs the batch line by line: DECLARE adds variables, EXEC runs a procedure, and the
        /// lines between them run as one statement each.
        /// </summary>
        List<Result> Batch(string sql, Dictionary<string, object> variables)
        {
            var results = new List<Result>();
            var pending = new StringBuilder();
            foreach (string line in sql.Split('\n'))
            {
                Match command = Regex.Match(line, @"^\s*(DECLARE|EXEC)\s+(.*?)\s*$", RegexOptions.IgnoreCase);
                if (!command.Success)
                {
                    pending.AppendLine(line);
                    continue;
                }
                Flush(pending, variables, results);
                // A DECLARE only registers the names with a null value. The types and any "=
                // value" on the line are ignored, unlike T-SQL, which assigns the initial value.
                if (command.Groups[1].Value.Equals("DECLARE", StringComparison.OrdinalIgnoreCase))
                    foreach (Match variable in Regex.Matches(command.Groups[2].Value, @"@\w+"))
                        variables[variable.Value] = null;
                else
                    Exec(command.Groups[2].Value, variables);
            }
            Flush(pending, variables, results);
            return results;
        }

        void Flush(StringBuilder pending, Dictionary<string, object> variables, List<Result> results)
        {
            if (pending.ToString().Trim().Length > 0)
                results.Add(Run(Rewrite(pending.ToString()), variables));
            pending.Clear();
        }

        /// <summary>EXEC name arg, ...: arguments are variables (OUTPUT ones get the result), null or literals.</summary>
        void Exec(string text, Dictionary<string, object> variables)
        {
            Match exec = Regex.Match(text, @"^(\w+)\s*(.*)$");
            Result definition = Run("SELECT Params, Body FROM Procedures WHERE Name = @name", new Dictionary<string, object> { { "@name", exec.Groups[1].Value } });
            if (definition.Rows.Count == 0)
                throw new Exception("Could not find stored procedure '" + exec.Groups[1].Value + "'.");
            string[] parameters = definition.Rows[0][0].ToString().Split(',').Select(p => p.Trim()).ToArray();
            // Arguments are split on every comma and taken by position only. A literal containing
            // a comma or a named argument such as @p = 1 is not handled as in T-SQL, and missing
            // trailing arguments become NULL instead of raising an error.
            string[] arguments = exec.Groups[2].Value.Length == 0 ? new string[0] : exec.Groups[2].Value.Split(',').Select(a => a.Trim()).ToArray();
            if (arguments.Length > parameters.Length)
                throw new Exception("Procedure " + exec.Groups[1].Value + " has too many arguments specified.");

            var bound = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var outputs = new Dictionary<string, string>();
            for (int i = 0; i < parameters.Length; i++)
            {
                string given = i < arguments.Length ? arguments[i] : "null";
                string argument = Regex.Replace(given, @"\s+OUTPUT$", "", RegexOptions.IgnoreCase);
                if (argument != given)
                    outputs[parameters[i]] = argument;
                object value;
                if (!argument.StartsWith("@"))
                    value = Run("SELECT " + argument, bound).Rows[0][0];
                else if (!variables.TryGetValue(argument, out value))
                    throw new Exception("Must declare the scalar variable \"" + argument + "\".");
                bound[parameters[i]] = value;
            }

            Result last = null;
            foreach (string statement in definition.Rows[0][1].ToString().Split(';').Where(s => s.Trim().Length > 0))
                last = Run(Rewrite(statement), bound);
            // OUTPUT arguments are taken from the first row of the body's last statement, from the
            // column named like the parameter without "@". SQL Server instead uses assignments in
            // the body. The procedure's rows are never returned to the client.
            foreach (var output in outputs)
                if (last != null && last.Rows.Count > 0 && Array.IndexOf(last.Columns, output.Key.Substring(1)) >= 0)
                    variables[output.Value] = last.Rows[0][Array.IndexOf(last.Columns, output.Key.Substring(1))];
        }

        /// <summary>The T-SQL forms the program uses that SQLite lacks.</summary>
        string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"WITH\s*\(\s*NOLOCK\s*\)", " ", RegexOptions.IgnoreCase);
            // SQLite's NOCASE folds only ASCII letters, so accented Czech letters still compare
            // case-sensitively here, unlike Czech_CI_AS.
            sql = Regex.Replace(sql, @"collate\s+Czech_CI_AS", "COLLATE NOCASE", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bDELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\b(\w+)\.dbo\.(\w+)", m =>
                (m.Groups[1].Value.Equals(_database, StringComparison.OrdinalIgnoreCase) ? "main" : m.Groups[1].Value) + "." + m.Groups[2].Value);
        }

        /// <summary>One statement, with the variables it names bound as parameters.</summary>
        Result Run(string sql, Dictionary<string, object> variables)
        {
            using (var cmd = new SqliteCommand(sql, _db))
            {
                foreach (var variable in variables)
                    if (Regex.IsMatch(sql, Regex.Escape(variable.Key) + @"\b", RegexOptions.IgnoreCase))
                        cmd.Parameters.Add(new SqliteParameter(variable.Key, variable.Value ?? DBNull.Value));
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    var result = new Result { Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray() };
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        result.Rows.Add(row);
                    }
                    result.Affected = reader.RecordsAffected;
                    return result;
                }
            }
        }

        /// <summary>
        /// COLMETADATA and ROWs. A column's type follows its values: integers as int (bigint when
        /// one does not fit), bit, float, datetime, varbinary(max), else nvarchar.
        /// </summary>
        static void Write(Result result, TokenWriter reply)
        {
            if (result.Columns.Length == 0) return;
            var kinds = new char[result.Columns.Length];
            reply.B(0x81).U16(kinds.Length);
            for (int c = 0; c < kinds.Length; c++)
            {
                // Column types come from the values, not the table definition. A column with no
                // non-null value, or with mixed kinds other than int and bigint, goes out as
                // nvarchar, and decimals go out as float.
                char[] found = result.Rows.Select(r => r[c]).Where(v => v != null && !(v is DBNull)).Select(Kind).Distinct().ToArray();
                kinds[c] = found.Length == 1 ? found[0] : found.All(k => k == 'i' || k == 'I') && found.Length > 0 ? 'I' : 's';
                reply.U32(0).U16(0x0001);
                switch (kinds[c])
                {
                    case 'i': reply.B(0x26).B(4); break;
                    case 'I': reply.B(0x26).B(8); break;
                    case 'b': reply.B(0x68).B(1); break;
                    case 'f': reply.B(0x6D).B(8); break;
                    case 'd': reply.B(0x6F).B(8); break;
                    case 'x': reply.B(0xA5).U16(0xFFFF); break;
                    default: reply.B(0xE7).U16(8000).Bytes(Collation); break;
                }
                reply.BVarChar(result.Columns[c]);
            }
            foreach (object[] row in result.Rows)
            {
                reply.B(0xD1);
                for (int c = 0; c < kinds.Length; c++)
                {
                    object v = row[c] is DBNull ? null : row[c];
                    if (v == null)
                    {
                        if (kinds[c] == 'x') reply.U64(-1);
                        else if (kinds[c] == 's') reply.U16(0xFFFF);
                        else reply.B(0);
                        continue;
                    }
                    switch (kinds[c])
                    {
                        case 'i': reply.B(4).U32(Convert.ToInt32(v)); break;
                        case 'I': reply.B(8).U64(Convert.ToInt64(v)); break;
                        case 'b': reply.B(1).B((bool)v ? 1 : 0); break;
                        case 'f': reply.B(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                        case 'd':
                            TimeSpan since = (DateTime)v - new DateTime(1900, 1, 1);
                            reply.B(8).U32(since.Days).U32((long)Math.Round((since.TotalMilliseconds - since.Days * 86400000.0) * 3 / 10));
                            break;
                        case 'x':
                            var bytes = (byte[])v;
                            reply.U64(bytes.Length);
                            if (bytes.Length > 0) reply.U32(bytes.Length).Bytes(bytes);
                            reply.U32(0);
                            break;
                        default:
                            string text = Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                            reply.U16(text.Length * 2).Bytes(Encoding.Unicode.GetBytes(text));
                            break;
                    }
                }
            }
        }

        static char Kind(object value)
        {
            if (value is bool) return 'b';
            if (value is long || value is int || value is short || value is byte)
                return Convert.ToInt64(value) >= int.MinValue && Convert.ToInt64(value) <= int.MaxValue ? 'i' : 'I';
            if (value is double || value is float || value is decimal) return 'f';
            if (value is DateTime) return 'd';
            if (value is byte[]) return 'x';
            return 's';
        }
    }
}
