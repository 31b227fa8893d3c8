// Stand-in for Microsoft SQL Server, for running and testing the Database Server window on a
// machine without SQL Server. It is not SQL Server: it speaks just enough TDS for SqlClient on
// loopback port 1433 and answers only the statements the window sends (login as sa, server
// properties, CREATE DATABASE and attach, ALTER LOGIN, USE, BACKUP, RESTORE, single/multi-user).
// Its state lives in DATA_FOLDER: server.txt (sa's password, sa's default database, the attached
// databases) and each database's NAME.mdf and NAME_Log.LDF.
// Usage: mono SqlServer.exe DATA_FOLDER SETUP_PASSWORD
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    /// <summary>
    /// Each accepted connection gets a background thread running a Session. The Session reads whole
    /// TDS messages and handles each one while holding a lock that all sessions share. It then
    /// writes the buffered reply in packets of the negotiated size. The database list, sa's
    /// password and default database, and the single-user set are statics shared by all sessions.
    /// The first three are written to server.txt after each change, while the single-user set lives
    /// only in memory. Statements are recognised by whole-string regular expressions, and failures
    /// travel as chained ServerError exceptions that become error tokens.
    /// </summary>
    class ServerError : Exception
    {
        public readonly int Number;
        public readonly ServerError Next;

        public ServerError(int number, string message, ServerError next = null) : base(message)
        {
            Number = number;
            Next = next;
        }
    }

    class Program
    {
        const string BackupMark = "SqlServer stand-in backup";
        static readonly object gate = new object();
        static readonly List<Session> sessions = new List<Session>();
        static readonly List<string> databases = new List<string> { "master" };
        static readonly HashSet<string> singleUser = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static string dataFolder, stateFile, saPassword, saDefaultDb = "master";

        static void Main(string[] args)
        {
            dataFolder = Path.GetFullPath(args[0]).TrimEnd('/') + "/";
            stateFile = dataFolder + "server.txt";
            Directory.CreateDirectory(dataFolder);
            if (File.Exists(stateFile))
            {
                string[] lines = File.ReadAllLines(stateFile);
                saPassword = lines[0];
                saDefaultDb = lines[1];
                databases.AddRange(lines.Skip(2));
            }
            else
            {
                saPassword = args[1];
                SaveState();
            }

            Listen(IPAddress.Loopback);
            if (Socket.OSSupportsIPv6)
                Listen(IPAddress.IPv6Loopback);
            Console.WriteLine("Listening on port 1433, data folder " + dataFolder);
        }

        static void Listen(IPAddress address)
        {
            var listener = new TcpListener(address, 1433);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var session = new Session(listener.AcceptTcpClient());
                    new Thread(session.Run) { IsBackground = true }.Start();
                }
            }).Start();
        }

        static void SaveState()
        {
            File.WriteAllLines(stateFile, new[] { saPassword, saDefaultDb }.Concat(databases.Skip(1)));
        }

        static string Find(string name)
        {
            return databases.FirstOrDefault(d => string.Equals(d, name, StringComparison.OrdinalIgnoreCase));
        }

        // Windows paths: a backslash separates like a slash, and a relative name is in the data folder.
        static string FullPath(string path)
        {
            return Path.GetFullPath(Path.Combine(dataFolder, path.Replace('\\', '/')));
        }

        class Session
        {
            readonly TcpClient client;
            readonly Stream stream;
            readonly MemoryStream reply = new MemoryStream();
            string db, loginDb;
            int packetSize = 4096;
            Match match;

            public Session(TcpClient client)
            {
                this.client = client;
                stream = client.GetStream();
            }

            public void Run()
            {
                try
                {
                    byte type;
                    bool reset;
                    byte[] message;
                    while ((message = ReadMessage(out type, out reset)) != null)
                    {
                        lock (gate)
                        {
                            if (reset)
                                db = loginDb;
                            if (type == 0x12)
                                PreLogin();
                            else if (type == 0x10 && !Login(message))
                                break;
                            else if (type == 0x01)
                                Execute(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0),
                                    message.Length - BitConverter.ToInt32(message, 0)), null, 0xFD);
                            else if (type == 0x03)
                                Rpc(message);
                        }
                        Send();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    lock (gate)
                        sessions.Remove(this);
                    client.Close();
                }
            }

            byte[] ReadMessage(out byte type, out bool reset)
            {
                var message = new MemoryStream();
                var header = new byte[8];
                type = 0;
                reset = false;
                do
                {
                    if (!ReadAll(header, 8))
                        return null;
                    if (message.Length == 0)
                    {
                        type = header[0];
                        reset = (header[1] & 0x08) != 0;
                    }
                    var body = new byte[(header[2] << 8 | header[3]) - 8];
                    if (!ReadAll(body, body.Length))
                        return null;
                    message.Write(body, 0, body.Length);
                } while ((header[1] & 0x01) == 0);
                return message.ToArray();
            }

            bool ReadAll(byte[] buffer, int count)
            {
                for (int read = 0, n; read < count; read += n)
                    if ((n = stream.Read(buffer, read, count - read)) == 0)
                        return false;
                return true;
            }

            void Send()
            {
                byte[] data = reply.ToArray();
                reply.SetLength(0);
                int chunk = packetSize - 8;
                for (int pos = 0, id = 1; pos < data.Length || pos == 0; pos += chunk, id++)
                {
                    int length = Math.Min(chunk, data.Length - pos);
                    var packet = new byte[length + 8];
                    packet[0] = 0x04;
                    packet[1] = (byte)(pos + length >= data.Length ? 0x01 : 0x00);
                    packet[2] = (byte)((length + 8) >> 8);
                    packet[3] = (byte)(length + 8);
                    packet[6] = (byte)id;
                    Array.Copy(data, pos, packet, 8, length);
                    stream.Write(packet, 0, packet.Length);
                    if (length == 0)
                        break;
                }
            }

            void Bytes(params byte[] bytes)
            {
                reply.Write(bytes, 0, bytes.Length);
            }

            void Short(int value)
            {
                Bytes((byte)value, (byte)(value >> 8));
            }

            void Int(long value)
            {
                Bytes(BitConverter.GetBytes((int)value));
            }

            void BVarChar(string text)
            {
                Bytes((byte)text.Length);
                Bytes(Encoding.Unicode.GetBytes(text));
            }

            // A token with a two-byte length before its body.
            void Token(byte type, Action body)
            {
                Bytes(type, 0, 0);
                long start = reply.Position;
                body();
                long end = reply.Position;
                reply.Position = start - 2;
                Short((int)(end - start));
                reply.Position = end;
            }

            void EnvChange(byte type, string newValue, string oldValue)
            {
                Token(0xE3, () => { Bytes(type); BVarChar(newValue); BVarChar(oldValue); });
            }

            void Done(byte token, int status, long count)
            {
                Bytes(token);
                Short(status);
                Short(0);
                Bytes(BitConverter.GetBytes(count));
            }

            void Error(ServerError error)
            {
                for (; error != null; error = error.Next)
                    Token(0xAA, () =>
                    {
                        Int(error.Number);
                        Bytes(1, 16);
                        Short(error.Message.Length);
                        Bytes(Encoding.Unicode.GetBytes(error.Message));
                        BVarChar(Environment.MachineName);
                        BVarChar("");
                        Int(1);
                    });
            }

            void PreLogin()
            {
                // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off), terminator, then the data.
                Bytes(0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF);
                Bytes(15, 0, 0, 0, 0, 0, 2, 0, 0);
            }

            bool Login(byte[] m)
            {
                Func<int, string> field = at => Encoding.Unicode.GetString(m,
                    BitConverter.ToUInt16(m, at), 2 * BitConverter.ToUInt16(m, at + 2));
                byte[] password = new byte[2 * BitConverter.ToUInt16(m, 46)];
                Array.Copy(m, BitConverter.ToUInt16(m, 44), password, 0, password.Length);
                for (int i = 0; i < password.Length; i++)
                {
                    int b = password[i] ^ 0xA5;
                    password[i] = (byte)((b << 4 | b >> 4) & 0xFF);
                }
                packetSize = BitConverter.ToInt32(m, 8);
                try
                {
                    // Only the sa login is accepted, checked against the stored password; SQL
                    // Server also has other SQL logins and Windows authentication, which this stub
                    // does not accept.
                    if (!string.Equals(field(40), "sa", StringComparison.OrdinalIgnoreCase) ||
                        Encoding.Unicode.GetString(password) != saPassword)
                        throw new ServerError(18456, "Login failed for user '" + field(40) + "'.");
                    string catalog = field(68);
                    if (catalog.Length == 0)
                        catalog = saDefaultDb;
                    if (Find(catalog) == null)
                        throw new ServerError(4060, "Cannot open database \"" + catalog +
                            "\" requested by the login. The login failed.");
                    Use(catalog);
                }
                catch (ServerError error)
                {
                    Error(error);
                    Done(0xFD, 0x02, 0);
                    Send();
                    return false;
                }
                loginDb = db;
                sessions.Add(this);
                EnvChange(1, db, "master");
                EnvChange(4, packetSize.ToString(), "4096");
                Token(0xE3, () => Bytes(7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0));
                Token(0xAD, () => { Bytes(1, 0x74, 0, 0, 0x04); BVarChar("SqlServer stand-in"); Bytes(1, 0, 0, 0); });
                Done(0xFD, 0, 0);
                return true;
            }

            void Use(string name)
            {
                name = Find(name);
                if (singleUser.Contains(name) && sessions.Any(s => s != this && s.db == name))
                    throw new ServerError(924, "Database '" + name +
                        "' is already open and can only have one user at a time.");
                db = name;
            }

            // sp_executesql: the statement, the parameter declarations, then the named NVARCHAR values.
            void Rpc(byte[] m)
            {
                int pos = BitConverter.ToInt32(m, 0);
                pos += BitConverter.ToUInt16(m, pos) == 0xFFFF ? 6 : 4 + 2 * BitConverter.ToUInt16(m, pos);
                var values = new List<KeyValuePair<string, string>>();
                while (pos < m.Length)
                {
                    string name = Encoding.Unicode.GetString(m, pos + 1, 2 * m[pos]);
                    pos += 1 + 2 * m[pos] + 1 + 1;
                    int max = BitConverter.ToUInt16(m, pos);
                    pos += 2 + 5;
                    var value = new MemoryStream();
                    if (max != 0xFFFF)
                    {
                        int length = BitConverter.ToUInt16(m, pos);
                        value.Write(m, pos + 2, length == 0xFFFF ? 0 : length);
                        pos += 2 + (length == 0xFFFF ? 0 : length);
                    }
                    else if (BitConverter.ToInt64(m, pos) == -1)
                        pos += 8;
                    else
                        for (pos += 8; BitConverter.ToInt32(m, pos) > 0; pos += 4 + BitConverter.ToInt32(m, pos))
                            value.Write(m, pos + 4, BitConverter.ToInt32(m, pos));
                    values.Add(new KeyValuePair<string, string>(name, Encoding.Unicode.GetString(value.ToArray())));
                }
                Execute(values[0].Value, values.Skip(2).ToDictionary(v => v.Key, v => v.Value,
                    StringComparer.OrdinalIgnoreCase), 0xFE);
            }

            bool Is(string sql, string pattern)
            {
                match = Regex.Match(sql.Trim(), "^" + pattern.Replace(" ", @"\s*") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return match.Success;
            }

            void Execute(string sql, Dictionary<string, string> parameters, byte doneToken)
            {
                try
                {
                    int rows = Statement(sql, parameters ?? new Dictionary<string, string>());
                    Done(doneToken, rows < 0 ? 0 : 0x10, Math.Max(rows, 0));
                }
                catch (ServerError error)
                {
                    Error(error);
                    Done(doneToken, 0x02, 0);
                }
            }

            // Runs one statement; gives the number of rows sent, or -1 when it sends none.
            int Statement(string sql, Dictionary<string, string> parameters)
            {
                if (Is(sql, @"SELECT SERVERPROPERTY \('InstanceDefault(Data|Log)Path'\) (AS \w+)?"))
                {
                    Bytes(0x81, 1, 0, 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34);
                    BVarChar(match.Groups[2].Success ? sql.Trim().Split().Last() : "");
                    Bytes(0xD1);
                    Short(2 * dataFolder.Length);
                    Bytes(Encoding.Unicode.GetBytes(dataFolder));
                    return 1;
                }
                if (Is(sql, @"CREATE DATABASE \[(\w+)\]"))
                {
                    string name = NewDatabase();
                    // The data file is one line of text and the log file is empty, not SQL Server
                    // data files, so SQL Server could not attach files made here.
                    File.WriteAllText(dataFolder + name + ".mdf", "Database " + name + ", created " + DateTime.Now.ToString("s") + "\n");
                    File.WriteAllText(dataFolder + name + "_Log.LDF", "");
                    AddDatabase(name);
                }
                else if (Is(sql, @"CREATE DATABASE \[(\w+)\] ON PRIMARY .*FILENAME = N'([^']*)'.* LOG ON .*FILENAME = N'([^']*)'.* FOR ATTACH"))
                {
                    string name = NewDatabase();
                    foreach (int group in new[] { 2, 3 })
                        if (!File.Exists(FullPath(match.Groups[group].Value)))
                            throw new ServerError(5120, "Unable to open the physical file \"" + match.Groups[group].Value +
                                "\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
                    // Attaching copies the named files into the data folder under the database's
                    // own file names, whereas SQL Server attaches the files where they are.
                    CopyFile(FullPath(match.Groups[2].Value), dataFolder + name + ".mdf");
                    CopyFile(FullPath(match.Groups[3].Value), dataFolder + name + "_Log.LDF");
                    AddDatabase(name);
                }
                else if (Is(sql, @"ALTER LOGIN \[sa\] WITH DEFAULT_DATABASE = \[(\w+)\]"))
                {
                    saDefaultDb = match.Groups[1].Value;
                    SaveState();
                }
                else if (Is(sql, @"ALTER LOGIN \[sa\] WITH PASSWORD = N'((?:[^']|'')*)'"))
                {
                    saPassword = match.Groups[1].Value.Replace("''", "'");
                    SaveState();
                }
                else if (Is(sql, @"USE \[?(\w+)\]?"))
                {
                    string old = db;
                    Use(Existing());
                    EnvChange(1, db, old);
                }
                else if (Is(sql, @"BACKUP DATABASE \[?(\w+)\]? TO DISK = (@\w+)"))
                {
                    string name = Existing(), path = Parameter(parameters, 2), file = FullPath(path);
                    if (!Directory.Exists(Path.GetDirectoryName(file)))
                        throw new ServerError(3201, "Cannot open backup device '" + path +
                            "'. Operating system error 3(The system cannot find the path specified.).",
                            new ServerError(3013, "BACKUP DATABASE is terminating abnormally."));
                    using (var writer = new BinaryWriter(File.Create(file)))
                    {
                        // A backup is this mark followed by each file's length and bytes, not SQL
                        // Server's backup media format, so SQL Server cannot restore these files
                        // and this stub restores no others.
                        writer.Write(BackupMark);
                        foreach (string part in new[] { ".mdf", "_Log.LDF" })
                        {
                            byte[] content = File.ReadAllBytes(dataFolder + name + part);
                            writer.Write(content.Length);
                            writer.Write(content);
                        }
                    }
                }
                else if (Is(sql, @"RESTORE DATABASE \[?(\w+)\]? FROM DISK = (@\w+) WITH REPLACE"))
                    Restore(match.Groups[1].Value, Parameter(parameters, 2));
                else if (Is(sql, @"ALTER DATABASE \[?(\w+)\]? SET Single_User WITH ROLLBACK IMMEDIATE"))
                {
                    string name = Existing();
                    singleUser.Add(name);
                    foreach (Session other in sessions.Where(s => s != this && s.db == name).ToList())
                    {
                        sessions.Remove(other);
                        other.client.Close();
                    }
                }
                else if (Is(sql, @"ALTER DATABASE \[?(\w+)\]? SET Multi_User"))
                    singleUser.Remove(Existing());
                else
                    throw new ServerError(102, "Incorrect syntax near '" + sql.Trim().Split().FirstOrDefault() + "'.");
                return -1;
            }

            void Restore(string name, string path)
            {
                string file = FullPath(path);
                var content = new List<byte[]>();
                if (!File.Exists(file))
                    throw new ServerError(3201, "Cannot open backup device '" + path +
                        "'. Operating system error 2(The system cannot find the file specified.).", RestoreEnds());
                try
                {
                    using (var reader = new BinaryReader(File.OpenRead(file)))
                        if (reader.ReadString() == BackupMark)
                            for (int i = 0; i < 2; i++)
                                content.Add(reader.ReadBytes(reader.ReadInt32()));
                }
                catch (Exception)
                {
                }
                if (content.Count < 2)
                    throw new ServerError(3241, "The media family on device '" + path +
                        "' is incorrectly formed. SQL Server cannot process this media family.", RestoreEnds());
                string existing = Find(name);
                if (existing != null && sessions.Any(s => s != this && s.db == existing))
                    throw new ServerError(3101, "Exclusive access could not be obtained because the database is in use.",
                        RestoreEnds());
                name = existing ?? name;
                File.WriteAllBytes(dataFolder + name + ".mdf", content[0]);
                File.WriteAllBytes(dataFolder + name + "_Log.LDF", content[1]);
                if (existing == null)
                    AddDatabase(name);
            }

            static ServerError RestoreEnds()
            {
                return new ServerError(3013, "RESTORE DATABASE is terminating abnormally.");
            }

            string NewDatabase()
            {
                string name = match.Groups[1].Value;
                if (Find(name) != null)
                    throw new ServerError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                return name;
            }

            string Existing()
            {
                string name = match.Groups[1].Value;
                if (Find(name) == null)
                    throw new ServerError(911, "Database '" + name +
                        "' does not exist. Make sure that the name is entered correctly.");
                return Find(name);
            }

            string Parameter(Dictionary<string, string> parameters, int group)
            {
                string value, name = match.Groups[group].Value;
                if (!parameters.TryGetValue(name, out value))
                    throw new ServerError(137, "Must declare the scalar variable \"" + name + "\".");
                return value;
            }

            static void AddDatabase(string name)
            {
                databases.Add(name);
                SaveState();
            }

            static void CopyFile(string from, string to)
            {
                if (from != to)
                    File.Copy(from, to, true);
            }
        }
    }
}
