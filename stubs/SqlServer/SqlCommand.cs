// Stand-in for System.Data.SqlClient.SqlCommand, for 008 (compiled into it off Windows only): carries out on
// the SQL Server stand-in's model (SqlServer.cs) the statements 008 sends (CREATE DATABASE ... ON (...) LOG ON (...),
// ALTER DATABASE ... MODIFY FILE / SET SINGLE_USER, DROP DATABASE, BACKUP DATABASE ... TO DISK, RESTORE HEADERONLY,
// RESTORE DATABASE) and the system procedures (sp_helpdb, sp_addlogin, sp_droplogin, sp_grantlogin, sp_revokelogin,
// sp_addrolemember, sp_droprolemember, sp_grantdbaccess, sp_revokedbaccess, sp_password), with SQL Server's
// permission checks and errors. Backups are files on disk holding their backup sets.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Result = System.Collections.Generic.List<Microsoft.Provisioning.Providers.SqlServer.ResultSet>;

namespace Microsoft.Provisioning.Providers
{
    public class SqlCommand
    {
        private static readonly Dictionary<string, string[]> procedures = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "sp_helpdb", new[] { "dbname" } },
            { "sp_addlogin", new[] { "loginame", "passwd", "defdb" } },
            { "sp_droplogin", new[] { "loginame" } },
            { "sp_grantlogin", new[] { "loginame" } },
            { "sp_revokelogin", new[] { "loginame" } },
            { "sp_addrolemember", new[] { "rolename", "membername" } },
            { "sp_droprolemember", new[] { "rolename", "membername" } },
            { "sp_grantdbaccess", new[] { "loginame", "name_in_db" } },
            { "sp_revokedbaccess", new[] { "name_in_db" } },
            { "sp_password", new[] { "old", "new", "loginame" } },
        };

        private readonly string text;
        private readonly SqlConnection connection;
        private SqlServer server;
        private SqlServer.Login login;
        private List<(string Text, bool Quoted)> tokens;
        private int position;

        public SqlCommand(string commandText, SqlConnection connection)
        {
            text = commandText;
            this.connection = connection;
        }

        public CommandType CommandType { get; set; }
        public SqlParameterCollection Parameters { get; } = new System.Data.SqlClient.SqlCommand().Parameters;

        public int ExecuteNonQuery()
        {
            Execute();
            return -1;
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(Execute());
        }

        private Result Execute()
        {
            // The real SqlCommand names the calling method at the start of this message, for
            // example "ExecuteReader requires an open and available Connection", and also throws
            // when no connection is set. This stub uses one fixed text for both calls.
            if (connection.Server == null)
                throw new InvalidOperationException("The command requires an open and available Connection. The connection's current state is closed.");
            server = connection.Server;
            login = connection.Login;
            Result result = CommandType == CommandType.StoredProcedure ? Procedure() : Statement();
            // Every ReturnValue parameter is set to 0 after any command that doesn't throw,
            // including plain statements. The real class fills it with the RETURN value that the
            // procedure sends back.
            foreach (SqlParameter parameter in Parameters)
                if (parameter.Direction == ParameterDirection.ReturnValue) parameter.Value = 0;
            server.Save();
            return result;
        }

        private static Exception Denied() { return SqlServer.Error(15247, "User does not have permission to perform this action."); }

        private void SysAdmin()
        {
            if (!login.SysAdmin) throw Denied();
        }

        /// <summary>Sysadmins, and the database's db_owner members (or the role given) may act on it.</summary>
        private void Allowed(SqlServer.Database db, string role = "db_owner")
        {
            SqlServer.User user = db.UserOf(login.Name);
            if (!login.SysAdmin && (user == null || !user.Roles.Contains("db_owner") && !user.Roles.Contains(role))) throw Denied();
        }

        // ---- system procedures ----

        private Result Procedure()
        {
            // Only the ten procedures in the table can run here, and any other name fails with
            // error 2812. A real server runs any procedure that exists and that the login may
            // execute.
            if (!procedures.TryGetValue(text, out string[] names))
                throw SqlServer.Error(2812, "Could not find stored procedure '{0}'.", text);
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (SqlParameter parameter in Parameters)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue) continue;
                string name = parameter.ParameterName.TrimStart('@');
                if (!names.Contains(name, StringComparer.OrdinalIgnoreCase))
                    throw SqlServer.Error(8145, "@{0} is not a parameter for procedure {1}.", name, text);
                // A parameter whose Value is null is not sent: the procedure's default (NULL) applies.
                args[name] = parameter.Value == null || parameter.Value is DBNull ? null : parameter.Value.ToString();
            }
            string Optional(string name) => args.TryGetValue(name, out string value) ? value : null;
            string Required(string name) => Optional(name) ?? throw SqlServer.Error(201,
                "Procedure or function '{0}' expects parameter '@{1}', which was not supplied.", text, name);

            SqlServer.Database db = connection.Database;
            SqlServer.Login target;
            SqlServer.User user;
            string procedure = text.ToLowerInvariant();
            switch (procedure)
            {
                case "sp_helpdb":
                    return HelpDb(Optional("dbname"));
                case "sp_addlogin":
                case "sp_grantlogin":
                    SysAdmin();
                    string loginName = Required("loginame");
                    bool windows = procedure == "sp_grantlogin";
                    if (windows && !loginName.Contains("\\"))
                        throw SqlServer.Error(15407, "'{0}' is not a valid Windows NT name. Give the complete name: <domain\\username>.", loginName);
                    if (server.FindLogin(loginName) != null)
                        throw SqlServer.Error(15025, "The server principal '{0}' already exists.", loginName);
                    string defaultDb = Optional("defdb") ?? "master";
                    if (server.FindDatabase(defaultDb) == null)
                        throw SqlServer.Error(15010, "The database '{0}' does not exist. Supply a valid database name.", defaultDb);
                    server.Logins.Add(new SqlServer.Login { Name = loginName, Windows = windows, DefaultDb = defaultDb,
                        Password = windows ? null : Optional("passwd") ?? "" });
                    break;
                case "sp_droplogin":
                case "sp_revokelogin":
                    SysAdmin();
                    target = server.FindLogin(Required("loginame"));
                    if (target == null || target.Windows != (procedure == "sp_revokelogin"))
                        throw SqlServer.Error(15007, "'{0}' is not a valid login or you do not have permission.", Required("loginame"));
                    server.Logins.Remove(target);
                    break;
                case "sp_password":
                    target = server.FindLogin(Optional("loginame") ?? login.Name);
                    if (target == null || target.Windows || !login.SysAdmin && target != login)
                        throw SqlServer.Error(15007, "'{0}' is not a valid login or you do not have permission.", Optional("loginame") ?? login.Name);
                    string old = Optional("old");
                    if (old == null && !login.SysAdmin || old != null && old != target.Password)
                        throw SqlServer.Error(15211, "Old (current) password incorrect for user. The password was not changed.");
                    target.Password = Optional("new") ?? "";
                    break;
                case "sp_grantdbaccess":
                    Allowed(db);
                    target = server.FindLogin(Required("loginame"));
                    if (target == null)
                        throw SqlServer.Error(15007, "'{0}' is not a valid login or you do not have permission.", Required("loginame"));
                    // Without a name in the database, a Windows login's user is named after its account, less the domain.
                    string userName = Optional("name_in_db") ?? target.Name.Substring(target.Name.LastIndexOf('\\') + 1);
                    if (db.FindUser(userName) != null)
                        throw SqlServer.Error(15023, "User, group, or role '{0}' already exists in the current database.", userName);
                    if (db.UserOf(target.Name) != null)
                        throw SqlServer.Error(15063, "The login already has an account under a different user name.");
                    db.Users.Add(new SqlServer.User { Name = userName, Login = target.Name });
                    break;
                case "sp_revokedbaccess":
                    Allowed(db);
                    user = db.FindUser(Required("name_in_db"));
                    if (user == null)
                        throw SqlServer.Error(15008, "User '{0}' does not exist in the current database.", Required("name_in_db"));
                    if (user.Name == "dbo")
                        throw SqlServer.Error(15150, "Cannot drop the user 'dbo'.");
                    db.Users.Remove(user);
                    break;
                default: // sp_addrolemember, sp_droprolemember
                    Allowed(db);
                    // Only the names in SqlServer.FixedRoles count as roles here. SQL Server also
                    // accepts roles created in the database with CREATE ROLE or sp_addrole.
                    string role = SqlServer.FixedRoles.FirstOrDefault(r => SqlServer.Same(r, Required("rolename")));
                    if (role == null)
                        throw SqlServer.Error(15014, "The role '{0}' does not exist in the current database.", Required("rolename"));
                    user = db.FindUser(Required("membername"));
                    if (user == null)
                        throw SqlServer.Error(15410, "User or role '{0}' does not exist in this database.", Required("membername"));
                    user.Roles.Remove(role);
                    if (procedure == "sp_addrolemember") user.Roles.Add(role);
                    break;
            }
            return new Result();
        }

        /// <summary>sp_helpdb: every database; or one database, then its files.</summary>
        private Result HelpDb(string name)
        {
            var databases = new SqlServer.ResultSet("name", "db_size", "owner", "dbid", "created", "status", "compatibility_level");
            var result = new Result { databases };
            SqlServer.Database one = name == null ? null : server.FindDatabase(name);
            if (name != null && one == null)
                throw SqlServer.Error(15010, "The database '{0}' does not exist. Supply a valid database name.", name);
            foreach (SqlServer.Database db in one != null ? new List<SqlServer.Database> { one } : server.Databases.OrderBy(d => d.Name).ToList())
            {
                databases.Rows.Add(new object[] {
                    db.Name,
                    string.Format(CultureInfo.InvariantCulture, "{0,13:0.00} MB", db.Files.Sum(f => f.SizeKb) / 1024.0),
                    db.Owner, db.Id, db.Created.ToString("MMM dd yyyy", CultureInfo.InvariantCulture),
                    string.Format("Status=ONLINE, Updateability=READ_WRITE, UserAccess={0}, Recovery=FULL, Version={1}, Collation={2}, SQLSortOrder={3}",
                        db.SingleUser ? "SINGLE_USER" : "MULTI_USER", SqlServer.Version, SqlServer.Collation, SqlServer.SortOrder),
                    SqlServer.Level });
            }
            if (one == null) return result;
            var files = new SqlServer.ResultSet("name", "fileid", "filename", "filegroup", "size", "maxsize", "growth", "usage");
            foreach (SqlServer.DbFile f in one.Files.OrderBy(f => f.Id))
            {
                files.Rows.Add(new object[] { f.Name, f.Id, f.FileName, f.Log ? (object)DBNull.Value : "PRIMARY", f.SizeKb + " KB",
                    f.MaxKb < 0 ? "Unlimited" : f.MaxKb + " KB", f.Growth + (f.Percent ? "%" : " KB"), f.Log ? "log only" : "data only" });
            }
            result.Add(files);
            return result;
        }

        // ---- statements ----

        private Result Statement()
        {
            tokens = Tokenize(text);
            position = 0;
            if (Accept("CREATE"))
            {
                Expect("DATABASE");
                string name = Next();
                // CREATE DATABASE takes at most one parenthesized file list after ON and one after
                // LOG ON. Several files, FILEGROUP, COLLATE and other clauses that SQL Server
                // allows are syntax errors here.
                Dictionary<string, string> data = Accept("ON") ? Options() : null, log = null;
                if (Accept("LOG")) { Expect("ON"); log = Options(); }
                End();
                CreateDatabase(name, data, log);
            }
            else if (Accept("ALTER"))
            {
                Expect("DATABASE");
                SqlServer.Database db = NeedDatabase(Next());
                if (Accept("MODIFY"))
                {
                    Expect("FILE");
                    Dictionary<string, string> options = Options();
                    End();
                    ModifyFile(db, options);
                }
                else
                {
                    Expect("SET", "SINGLE_USER");
                    if (Accept("WITH")) Expect("ROLLBACK", "IMMEDIATE");
                    End();
                    Allowed(db);
                    db.SingleUser = true;
                }
            }
            else if (Accept("DROP"))
            {
                Expect("DATABASE");
                SqlServer.Database db = NeedDatabase(Next());
                End();
                Allowed(db);
                if (db == connection.Database)
                    throw SqlServer.Error(3702, "Cannot drop database \"{0}\" because it is currently in use.", db.Name);
                server.Databases.Remove(db);
            }
            else if (Accept("BACKUP"))
            {
                Expect("DATABASE");
                SqlServer.Database db = NeedDatabase(Next());
                Expect("TO", "DISK", "=");
                string path = Next(), description = null;
                bool init = false;
                // Only DESCRIPTION, INIT and NOINIT are accepted after WITH. SQL Server's other
                // BACKUP options, such as NAME, FORMAT or COMPRESSION, give error 102.
                if (Accept("WITH"))
                {
                    do
                    {
                        if (Accept("DESCRIPTION")) { Expect("="); description = Next(); }
                        else if (Accept("INIT")) init = true;
                        else Expect("NOINIT");
                    } while (Accept(","));
                }
                End();
                Backup(db, path, description, init);
            }
            else
            {
                Expect("RESTORE");
                if (Accept("HEADERONLY"))
                {
                    Expect("FROM", "DISK", "=");
                    string file = Next();
                    End();
                    SysAdmin();
                    return Headers(file);
                }
                Expect("DATABASE");
                string name = Next();
                Expect("FROM", "DISK", "=");
                string path = Next();
                int set = 1;
                // Only WITH FILE = n is understood. MOVE, REPLACE, RECOVERY and the other RESTORE
                // options fail as syntax errors, so a restore can't relocate files the way SQL
                // Server's can.
                if (Accept("WITH"))
                {
                    Expect("FILE", "=");
                    if (!int.TryParse(Next(), NumberStyles.None, CultureInfo.InvariantCulture, out set)) throw Syntax(position - 1);
                }
                End();
                Restore(name, path, set);
            }
            return new Result();
        }

        private void CreateDatabase(string name, Dictionary<string, string> data, Dictionary<string, string> log)
        {
            SysAdmin();
            if (server.FindDatabase(name) != null)
                throw SqlServer.Error(1801, "Database '{0}' already exists. Choose a different database name.", name);
            SqlServer.Database db = server.NewDatabase(name, login.Name);
            if (data != null) Apply(db.Files[0], data, false);
            if (log != null) Apply(db.Files[1], log, false);
            if (SqlServer.Same(db.Files[0].Name, db.Files[1].Name))
                throw SqlServer.Error(1828, "The logical file name \"{0}\" is already in use. Choose a different name.", db.Files[1].Name);
            foreach (SqlServer.DbFile f in db.Files)
            {
                if (server.UsingFile(f.FileName, null) != null || SqlServer.Same(f.FileName, db.Files[0].FileName) && f.Log)
                    throw SqlServer.Error(5170, "Cannot create file '{0}' because it already exists. Change the file path or the file name, and retry the operation.", f.FileName);
            }
            server.Databases.Add(db);
        }

        private void ModifyFile(SqlServer.Database db, Dictionary<string, string> options)
        {
            Allowed(db);
            if (!options.TryGetValue("NAME", out string name)) throw Syntax(position - 1);
            int index = db.Files.FindIndex(f => SqlServer.Same(f.Name, name));
            if (index < 0) throw SqlServer.Error(5041, "MODIFY FILE failed. File '{0}' does not exist.", name);
            SqlServer.DbFile file = db.Files[index].Copy();
            Apply(file, options, true);
            if (options.ContainsKey("SIZE") && file.SizeKb <= db.Files[index].SizeKb)
                throw SqlServer.Error(5039, "MODIFY FILE failed. Specified size is less than or equal to current size.");
            if (db.Files.Any(f => f.Id != file.Id && SqlServer.Same(f.Name, file.Name)))
                throw SqlServer.Error(1828, "The logical file name \"{0}\" is already in use. Choose a different name.", file.Name);
            if (db.Files.Any(f => f.Id != file.Id && SqlServer.Same(f.FileName, file.FileName)) || server.UsingFile(file.FileName, db) != null)
                throw SqlServer.Error(5170, "Cannot create file '{0}' because it already exists. Change the file path or the file name, and retry the operation.", file.FileName);
            db.Files[index] = file;
        }

        /// <summary>Sets a file's NAME, FILENAME, SIZE, MAXSIZE, FILEGROWTH (and NEWNAME when modifying).</summary>
        private void Apply(SqlServer.DbFile file, Dictionary<string, string> options, bool modify)
        {
            foreach (KeyValuePair<string, string> option in options)
            {
                string value = option.Value;
                switch (option.Key.ToUpperInvariant())
                {
                    case "NAME": if (!modify) file.Name = value; break;
                    case "NEWNAME": if (!modify) goto default; file.Name = value; break;
                    case "FILENAME": file.FileName = value; break;
                    case "SIZE": file.SizeKb = Kilobytes(value); break;
                    case "MAXSIZE": file.MaxKb = SqlServer.Same(value, "UNLIMITED") ? -1 : Kilobytes(value); break;
                    case "FILEGROWTH":
                        file.Percent = value.EndsWith("%");
                        file.Growth = file.Percent ? Kilobytes(value.TrimEnd('%'), 1) : Kilobytes(value);
                        break;
                    default: throw SqlServer.Error(102, "Incorrect syntax near '{0}'.", option.Key);
                }
            }
        }

        /// <summary>A size such as 10MB, 512KB, 2.5GB or 10 (megabytes), in kilobytes; unit 1 takes the bare number.</summary>
        private static long Kilobytes(string value, int unit = 1024)
        {
            string suffix = new string(value.SkipWhile(c => char.IsDigit(c) || c == '.').ToArray()).ToUpperInvariant();
            string number = value.Substring(0, value.Length - suffix.Length);
            int power = suffix.Length == 0 ? 0 : Array.IndexOf(new[] { "KB", "MB", "GB", "TB" }, suffix) - 1;
            if (power < -1 || !double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double amount))
                throw SqlServer.Error(102, "Incorrect syntax near '{0}'.", value);
            return (long)(amount * unit * Math.Pow(1024, power));
        }

        private void Backup(SqlServer.Database db, string path, string description, bool init)
        {
            Allowed(db, "db_backupoperator");
            List<SqlServer.BackupSet> sets = init || !File.Exists(path) ? new List<SqlServer.BackupSet>() : ReadBackups(path);
            DateTime start = DateTime.Now;
            sets.Add(new SqlServer.BackupSet {
                Position = sets.Count + 1, Description = description, UserName = login.Name, ServerName = server.Name,
                MachineName = Environment.MachineName, Lsn = server.Lsn, Size = db.Files.Where(f => !f.Log).Sum(f => f.SizeKb) * 1024,
                Start = start, Finish = DateTime.Now, Database = db });
            try
            {
                // The backup file holds the list of sets written with BinaryFormatter, not SQL
                // Server's own media format. A real server can't restore these files, and a real
                // backup file read here ends in error 3241.
                using (Stream stream = File.Create(path)) new BinaryFormatter().Serialize(stream, sets);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw SqlServer.Error(3201, "Cannot open backup device '{0}'. Operating system error: {1}\nBACKUP DATABASE is terminating abnormally.", path, e.Message);
            }
        }

        private static List<SqlServer.BackupSet> ReadBackups(string path)
        {
            try
            {
                using (Stream stream = File.OpenRead(path)) return (List<SqlServer.BackupSet>)new BinaryFormatter().Deserialize(stream);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw SqlServer.Error(3201, "Cannot open backup device '{0}'. Operating system error: {1}", path, e.Message);
            }
            catch (Exception e) when (e is SerializationException || e is InvalidCastException)
            {
                throw SqlServer.Error(3241, "The media family on device '{0}' is incorrectly formed. SQL Server cannot process this media family.", path);
            }
        }

        /// <summary>RESTORE HEADERONLY: one row for each backup set in the file.</summary>
        private Result Headers(string path)
        {
            var headers = new SqlServer.ResultSet("BackupName", "BackupDescription", "BackupType", "ExpirationDate", "Compressed",
                "Position", "DeviceType", "UserName", "ServerName", "DatabaseName", "DatabaseVersion", "DatabaseCreationDate",
                "BackupSize", "FirstLSN", "LastLSN", "CheckpointLSN", "DifferentialBaseLSN", "BackupStartDate", "BackupFinishDate",
                "SortOrder", "CodePage", "UnicodeLocaleId", "UnicodeComparisonStyle", "CompatibilityLevel", "SoftwareVendorId",
                "SoftwareVersionMajor", "SoftwareVersionMinor", "SoftwareVersionBuild", "MachineName", "Flags", "BindingID",
                "RecoveryForkID", "Collation");
            foreach (SqlServer.BackupSet b in ReadBackups(path))
            {
                // Most columns hold fixed values rather than values read from the backup. Only the
                // description, position, user, server, machine, database, size, LSN and times come
                // from the stored set.
                headers.Rows.Add(new object[] { DBNull.Value, (object)b.Description ?? DBNull.Value, 1, DBNull.Value, 0,
                    b.Position, 2, b.UserName, b.ServerName, b.Database.Name, SqlServer.Version, b.Database.Created,
                    b.Size, b.Lsn, b.Lsn + 1, b.Lsn, DBNull.Value, b.Start, b.Finish,
                    SqlServer.SortOrder, 0, 1033, 1, SqlServer.Level, 4608,
                    8, 0, 194, b.MachineName, 512, b.Database.BindingId,
                    b.Database.ForkId, SqlServer.Collation });
            }
            return new Result { headers };
        }

        private void Restore(string name, string path, int position)
        {
            SysAdmin();
            SqlServer.BackupSet set = ReadBackups(path).Find(b => b.Position == position);
            if (set == null)
                throw SqlServer.Error(3206, "Cannot find file ID {0} on device '{1}'.\nRESTORE DATABASE is terminating abnormally.", position, path);
            SqlServer.Database existing = server.FindDatabase(name), db = set.Database;
            if (existing != null && !SqlServer.Same(existing.Name, db.Name))
                throw SqlServer.Error(3154, "The backup set holds a backup of a database other than the existing '{0}' database.\nRESTORE DATABASE is terminating abnormally.", existing.Name);
            foreach (SqlServer.DbFile f in db.Files)
            {
                SqlServer.Database user = server.UsingFile(f.FileName, existing);
                if (user != null)
                    throw SqlServer.Error(1834, "The file '{0}' cannot be overwritten.  It is being used by database '{1}'.\nRESTORE DATABASE is terminating abnormally.", f.FileName, user.Name);
            }
            db.Name = existing?.Name ?? name;
            db.Id = existing?.Id ?? server.NextId++;
            db.ForkId = Guid.NewGuid();
            db.SingleUser = false;
            server.Databases.Remove(existing);
            server.Databases.Add(db);
        }

        private SqlServer.Database NeedDatabase(string name)
        {
            return server.FindDatabase(name) ?? throw SqlServer.Error(911, "Database '{0}' does not exist. Make sure that the name is entered correctly.", name);
        }

        // ---- the statement's tokens: words, [identifiers] and 'strings' (N'...') unquoted, single characters ----

        private static List<(string Text, bool Quoted)> Tokenize(string sql)
        {
            var list = new List<(string, bool)>();
            for (int i = 0; i < sql.Length;)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'') c = sql[++i];
                int start = i;
                if (c == '[' || c == '\'')
                {
                    char close = c == '[' ? ']' : '\'';
                    var value = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= sql.Length)
                            throw SqlServer.Error(105, "Unclosed quotation mark after the character string '{0}'.", value);
                        if (sql[i] != close) value.Append(sql[i]);
                        else if (i + 1 < sql.Length && sql[i + 1] == close) value.Append(sql[i++]);
                        else break;
                    }
                    i++;
                    list.Add((value.ToString(), true));
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '%' || c == '.')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '%' || sql[i] == '.')) i++;
                    list.Add((sql.Substring(start, i - start), false));
                }
                else
                {
                    list.Add((c.ToString(), false));
                    i++;
                }
            }
            return list;
        }

        private Exception Syntax(int at)
        {
            return SqlServer.Error(102, "Incorrect syntax near '{0}'.", at < tokens.Count ? tokens[at].Text : tokens.LastOrDefault().Text);
        }

        private string Next()
        {
            if (position >= tokens.Count) throw Syntax(position);
            return tokens[position++].Text;
        }

        private bool Accept(string word)
        {
            if (position >= tokens.Count || tokens[position].Quoted || !SqlServer.Same(tokens[position].Text, word)) return false;
            position++;
            return true;
        }

        private void Expect(params string[] words)
        {
            foreach (string word in words)
                if (!Accept(word)) throw Syntax(position);
        }

        private void End()
        {
            if (position < tokens.Count) throw Syntax(position);
        }

        /// <summary>( NAME=value, ... )</summary>
        private Dictionary<string, string> Options()
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Expect("(");
            do
            {
                string name = Next();
                Expect("=");
                options[name] = Next();
            } while (Accept(","));
            Expect(")");
            return options;
        }
    }
}
