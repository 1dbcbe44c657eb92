// Stand-in for Microsoft SQL Server, which cannot run on these machines. A small TDS server on 127.0.0.1
// that speaks the protocol System.Data.SqlClient uses (PRELOGIN without encryption or MARS, LOGIN7 with a
// SQL login, SQL batches, RPC sp_executesql, USE / ChangeDatabase, ATTENTION, reset of pooled
// connections) but runs no SQL: each request is answered with the response file of the data folder
// whose match text it contains (see DataFolder.cs), or an empty result, and is logged as one JSON line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// The server: listens on 127.0.0.1 from construction until disposed; one thread per connection.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _logFile;
        private readonly TextWriter _echo;
        private readonly object _logLock = new object();
        private readonly ConcurrentDictionary<int, TcpClient> _clients = new ConcurrentDictionary<int, TcpClient>();
        private int _lastConnection;
        private static readonly JsonSerializerOptions LogOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <param name="dataFolder">Folder with server.json and the response files.</param>
        /// <param name="logFile">File each request is appended to as a JSON line; null for none.</param>
        /// <param name="port">0 for any free port.</param>
        /// <param name="echo">Also gets each log line (the console program passes its output).</param>
        public StandInServer(string dataFolder, string logFile = null, int port = 0, TextWriter echo = null)
        {
            Data = DataFolder.Load(dataFolder);
            _logFile = logFile;
            _echo = echo;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "StandIn accept" }.Start();
        }

        public DataFolder Data { get; private set; }

        public int Port { get; private set; }

        /// <summary>The server name for a connection string: 127.0.0.1,port.</summary>
        public string DataSource
        {
            get { return "127.0.0.1," + Port; }
        }

        public void Dispose()
        {
            _listener.Stop();
            foreach (TcpClient client in _clients.Values)
            {
                client.Close();
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                int id = Interlocked.Increment(ref _lastConnection);
                _clients[id] = client;
                Session session = new Session(this, client, id);
                new Thread(() =>
                {
                    session.Run();
                    _clients.TryRemove(id, out _);
                }) { IsBackground = true, Name = "StandIn connection " + id }.Start();
            }
        }

        internal void Log(int connection, string kind, string database, string text, IDictionary<string, string> parameters, string response)
        {
            string line = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["time"] = DateTime.Now.ToString("O"),
                ["connection"] = connection,
                ["kind"] = kind,
                ["database"] = database,
                ["text"] = text,
                ["parameters"] = parameters,
                ["response"] = response
            }, LogOptions);
            lock (_logLock)
            {
                if (_logFile != null) File.AppendAllText(_logFile, line + Environment.NewLine);
                _echo?.WriteLine(line);
            }
        }
    }

    /// <summary>One client connection: reads its messages and answers each in turn.</summary>
    internal class Session
    {
        private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        private const byte ResetConnection = 0x08, ResetConnectionSkipTran = 0x10;
        private static readonly Regex UsePattern = new Regex(@"^\s*use\s+(\[(?:[^\]]|\]\])+\]|""[^""]+""|[^\s;]+)\s*;?", RegexOptions.IgnoreCase);

        private readonly StandInServer _server;
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly int _id;
        private int _packetSize = 4096;
        private byte _packetId;
        private string _loginDatabase, _database;

        public Session(StandInServer server, TcpClient client, int id)
        {
            _server = server;
            _client = client;
            _stream = client.GetStream();
            _id = id;
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] payload;
                while (Read(out type, out status, out payload))
                {
                    if (!Handle(type, status, payload)) break;
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (ObjectDisposedException)
            {
                // The server was disposed.
            }
            catch (Exception ex)
            {
                _server.Log(_id, "failure", _database, ex.ToString(), null, null);
            }
            finally
            {
                _client.Close();
            }
        }

        #region messages

        /// <summary>Reads the packets of one message; false at the end of the stream.</summary>
        private bool Read(out byte type, out byte status, out byte[] payload)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            bool first = true;
            do
            {
                int got = 0;
                while (got < 8)
                {
                    int n = _stream.Read(header, got, 8 - got);
                    if (n == 0)
                    {
                        payload = null;
                        return false;
                    }
                    got += n;
                }
                if (first) type = header[0];
                status |= first ? header[1] : (byte)(header[1] & 0x01);
                first = false;
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                _stream.ReadExactly(body);
                message.Write(body);
            }
            while ((header[1] & 0x01) == 0);
            payload = message.ToArray();
            return true;
        }

        /// <summary>Sends a reply message in packets of the negotiated size.</summary>
        private void Send(byte[] payload)
        {
            int offset = 0;
            do
            {
                int chunk = Math.Min(_packetSize - 8, payload.Length - offset);
                bool last = offset + chunk == payload.Length;
                int length = chunk + 8;
                int spid = 50 + _id;
                _stream.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, (byte)(spid >> 8), (byte)spid, _packetId++, 0 });
                _stream.Write(payload, offset, chunk);
                offset += chunk;
            }
            while (offset < payload.Length);
            _stream.Flush();
        }

        private bool Handle(byte type, byte status, byte[] payload)
        {
            if (type == PreLogin)
            {
                SendPreLogin();
                return true;
            }
            if (type == Login7)
            {
                return HandleLogin(payload);
            }
            if (type == Attention)
            {
                _server.Log(_id, "attention", _database, "", null, null);
                SendAttentionAck();
                return true;
            }
            TdsWriter reply = new TdsWriter();
            if ((status & (ResetConnection | ResetConnectionSkipTran)) != 0)
            {
                // A pooled connection is reused: back to the login's database, acknowledged.
                _database = _loginDatabase;
                // Only the current database goes back to the login's here. SQL Server's reset also
                // clears temporary tables, SET options and other session state.
                reply.EnvChange(18, new byte[0]);
            }
            if (type == SqlBatch)
            {
                HandleBatch(reply, payload);
            }
            else if (type == Rpc)
            {
                HandleRpc(reply, payload);
            }
            else
            {
                string what = type == TransactionManager ? "transaction requests" : string.Format("messages of type 0x{0:X2}", type);
                _server.Log(_id, "unsupported", _database, what, null, null);
                // SqlClient sends transaction manager requests for BeginTransaction, Commit and
                // Rollback. They get this error here, while SQL Server carries them out.
                reply.Error(50000, 16, "The SQL Server stand-in does not support " + what + ".");
                reply.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0);
                Send(reply.ToArray());
            }
            return true;
        }

        private void SendPreLogin()
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS (off); then their data.
            Version v = Version.Parse(_server.Data.Server.Version);
            byte[] data = { (byte)v.Major, (byte)v.Minor, (byte)(v.Build >> 8), (byte)v.Build, 0, 0, 2, 0, 0 };
            byte[] options = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF };
            Send(options.Concat(data).ToArray());
        }

        private void SendAttentionAck()
        {
            TdsWriter reply = new TdsWriter();
            reply.Done(TdsWriter.DoneToken, TdsWriter.DoneAttention, 0);
            Send(reply.ToArray());
        }

        #endregion

        #region requests

        private bool HandleLogin(byte[] payload)
        {
            TdsReader r = new TdsReader(payload);
            BinaryReader b = r.Reader;
            b.BaseStream.Position = 8;
            int packetSize = b.ReadInt32();
            Func<int, string> field = at =>
            {
                b.BaseStream.Position = at;
                int offset = b.ReadUInt16(), length = b.ReadUInt16();
                b.BaseStream.Position = offset;
                return at == 44 ? Password(b.ReadBytes(length * 2)) : r.Unicode(length);
            };
            string user = field(40), password = field(44), database = field(68);
            ServerSettings server = _server.Data.Server;
            bool accepted = string.Equals(user, server.User, StringComparison.OrdinalIgnoreCase) && password == server.Password;
            // Any database named in the login is taken as it stands. SQL Server refuses the login
            // when that database cannot be opened.
            _loginDatabase = _database = database.Length > 0 ? database : server.Database;
            _server.Log(_id, "login", _database, user, null, accepted ? "accepted" : "refused");

            TdsWriter reply = new TdsWriter();
            if (!accepted)
            {
                reply.Error(18456, 14, string.Format("Login failed for user '{0}'.", user));
                reply.Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0);
                Send(reply.ToArray());
                return false;
            }
            reply.EnvChange(1, _database, "master");
            // The collation reported is always Latin1_General_CI_AS, whatever the database. SQL
            // Server sends the collation of the database.
            reply.EnvChange(7, TdsWriter.Collation);
            reply.LoginAck(Version.Parse(server.Version));
            reply.EnvChange(4, packetSize.ToString(), _packetSize.ToString());
            reply.Done(TdsWriter.DoneToken, 0, 0);
            Send(reply.ToArray());
            // The client's requested packet size is adopted without a check. SQL Server keeps it
            // within 512 to 32767 bytes.
            _packetSize = packetSize;
            return true;
        }

        /// <summary>Undoes the LOGIN7 password encoding: each byte XOR 0xA5, then its halves swapped.</summary>
        private static string Password(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                int x = bytes[i] ^ 0xA5;
                bytes[i] = (byte)((x << 4) | (x >> 4));
            }
            return System.Text.Encoding.Unicode.GetString(bytes);
        }

        private void HandleBatch(TdsWriter reply, byte[] payload)
        {
            TdsReader r = new TdsReader(payload);
            r.SkipHeaders();
            string text = r.Unicode((payload.Length - (int)r.Reader.BaseStream.Position) / 2);
            Match use = UsePattern.Match(text);
            if (use.Success)
            {
                string name = use.Groups[1].Value;
                name = name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name.Trim('"');
                // Any name is switched to without checking that such a database exists, where SQL
                // Server fails with error 911. Only a USE at the very start of the batch is seen,
                // not one later in it.
                reply.EnvChange(1, name, _database);
                _database = name;
                if (text.Substring(use.Length).Trim().Length == 0)
                {
                    _server.Log(_id, "batch", _database, text, null, "use");
                    reply.Done(TdsWriter.DoneToken, 0, 0);
                    Send(reply.ToArray());
                    return;
                }
            }
            Answer(reply, "batch", text, new Dictionary<string, string>(), false);
        }

        private void HandleRpc(TdsWriter reply, byte[] payload)
        {
            TdsReader r = new TdsReader(payload);
            r.SkipHeaders();
            ushort nameLength = r.Reader.ReadUInt16();
            string proc = nameLength == 0xFFFF ? "ProcID " + r.Reader.ReadUInt16() : r.Unicode(nameLength);
            r.Reader.ReadUInt16();
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            try
            {
                while (!r.AtEnd)
                {
                    values.Add(r.Parameter());
                }
            }
            catch (NotSupportedException ex)
            {
                _server.Log(_id, "rpc", _database, proc, null, "unsupported");
                reply.Error(50000, 16, ex.Message);
                reply.Done(TdsWriter.DoneProcToken, TdsWriter.DoneError, 0);
                Send(reply.ToArray());
                return;
            }
            // sp_executesql (ProcID 10): statement, declarations, then the values.
            bool executeSql = proc == "ProcID 10" || proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase);
            string text = executeSql && values.Count > 0 ? values[0].Value : proc;
            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, string> p in values.Skip(executeSql ? 2 : 0))
            {
                parameters[p.Key] = p.Value;
            }
            Answer(reply, "rpc", text, parameters, true);
        }

        /// <summary>Sends the first matching response's result sets and error, or an empty result.</summary>
        private void Answer(TdsWriter reply, string kind, string text, Dictionary<string, string> parameters, bool rpc)
        {
            Response response = _server.Data.Find(text, _database, parameters);
            _server.Log(_id, kind, _database, text, parameters, response == null ? "unmatched" : response.File);
            if (response != null && response.Delay > 0 && AttentionWithin(response.Delay))
            {
                _server.Log(_id, "attention", _database, "", null, null);
                SendAttentionAck();
                return;
            }
            byte inner = rpc ? TdsWriter.DoneInProcToken : TdsWriter.DoneToken;
            List<ResultSet> sets = response == null ? new List<ResultSet>() : response.ResultSets;
            ResponseError error = response == null ? null : response.Error;
            for (int i = 0; i < sets.Count; i++)
            {
                reply.ResultSet(sets[i]);
                bool more = rpc || error != null || i < sets.Count - 1;
                reply.Done(inner, (ushort)(TdsWriter.DoneCount | (more ? TdsWriter.DoneMore : 0)), sets[i].Rows.Count);
            }
            if (error != null)
            {
                // Every error from a response file goes out with severity 16, whatever its number.
                // SQL Server sends each error with that error's own severity.
                reply.Error(error.Number, 16, error.Message ?? "");
            }
            if (rpc || error != null || sets.Count == 0)
            {
                reply.Done(rpc ? TdsWriter.DoneProcToken : TdsWriter.DoneToken, error != null ? TdsWriter.DoneError : (ushort)0, 0);
            }
            Send(reply.ToArray());
        }

        /// <summary>Waits the response's delay; true if the client cancelled (ATTENTION) meanwhile.</summary>
        private bool AttentionWithin(int milliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end)
            {
                if (_client.Client.Poll(20000, SelectMode.SelectRead))
                {
                    byte type, status;
                    byte[] payload;
                    return Read(out type, out status, out payload) && type == Attention;
                }
            }
            return false;
        }

        #endregion
    }
}
