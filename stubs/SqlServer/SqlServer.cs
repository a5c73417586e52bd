// Stand-in for SQL Server itself, for 008 (compiled into it off Windows only): the model of one server's
// databases and their files, logins, database users and role members. Without a setting the model lives in
// this process; the environment variable SQLSERVER_STANDIN_DIR names a folder where each server's model is
// kept between runs (<server>.model) and where database files are placed when a request names none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Microsoft.Provisioning.Providers
{
    /// <summary>
    /// Models one server as plain lists of logins and databases, each database holding its files
    /// and its users, with every name lookup ignoring case. When no folder is set, Load hands out
    /// one shared instance per server name within the process. With a folder set, each Load
    /// deserializes a fresh copy from that server's model file, or builds a new server if there is
    /// none. A new server has sa, the current Windows account and four system databases. Changes
    /// therefore reach later Loads only after Save writes them, and every Save also advances Lsn by
    /// one.
    /// </summary>
    [Serializable]
    internal class SqlServer
    {
        // The server's own constants, as its result sets report them.
        public const int Version = 539, Level = 80, SortOrder = 52;
        public const string Collation = "SQL_Latin1_General_CP1_CI_AS";
        public static readonly string[] FixedRoles = { "db_owner", "db_accessadmin", "db_securityadmin", "db_ddladmin",
            "db_backupoperator", "db_datareader", "db_datawriter", "db_denydatareader", "db_denydatawriter" };
        public static string WindowsAccount => Environment.UserDomainName + "\\" + Environment.UserName;

        private static readonly Dictionary<string, SqlServer> running = new Dictionary<string, SqlServer>(StringComparer.OrdinalIgnoreCase);

        public string Name;
        public long Lsn = 1000;
        public int NextId = 1;
        public List<Login> Logins = new List<Login>();
        public List<Database> Databases = new List<Database>();

        [Serializable] public class Login { public string Name, Password, DefaultDb = "master"; public bool Windows, SysAdmin; }
        [Serializable] public class User { public string Name, Login; public List<string> Roles = new List<string>(); }
        [Serializable]
        public class DbFile
        {
            public string Name, FileName;
            public int Id;
            public long SizeKb = 1024, MaxKb = -1, Growth = 10;
            public bool Percent = true, Log;
            public DbFile Copy() { return (DbFile)MemberwiseClone(); }
        }
        [Serializable]
        public class Database
        {
            public string Name, Owner;
            public int Id;
            public DateTime Created = DateTime.Now;
            public bool SingleUser;
            public Guid BindingId = Guid.NewGuid(), ForkId = Guid.NewGuid();
            public List<DbFile> Files = new List<DbFile>();
            public List<User> Users = new List<User>();
            public User FindUser(string name) { return Users.Find(u => Same(u.Name, name)); }
            public User UserOf(string login) { return Users.Find(u => Same(u.Login, login)); }
        }
        [Serializable]
        public class BackupSet
        {
            public int Position;
            public string Description, UserName, ServerName, MachineName;
            public long Lsn, Size;
            public DateTime Start, Finish;
            public Database Database;
        }
        public class ResultSet
        {
            public string[] Columns;
            public List<object[]> Rows = new List<object[]>();
            public ResultSet(params string[] columns) { Columns = columns; }
        }

        private static string Folder => Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR");
        private static string ModelFile(string name) { return Path.Combine(Folder, name.ToLowerInvariant().Replace('/', '_') + ".model"); }
        public string DataPath => string.IsNullOrEmpty(Folder) ? Path.GetTempPath() : Folder;

        private SqlServer(string name)
        {
            Name = name;
            Logins.Add(new Login { Name = "sa", SysAdmin = true });
            Logins.Add(new Login { Name = WindowsAccount, Windows = true, SysAdmin = true });
            foreach (string db in new[] { "master", "tempdb", "model", "msdb" })
            {
                Database database = NewDatabase(db, "sa");
                if (db != "model") database.Users.Add(new User { Name = "guest" });
                Databases.Add(database);
            }
        }

        /// <summary>The server of that name: this process's, or the one kept in the settings' folder.</summary>
        public static SqlServer Load(string name)
        {
            if (string.IsNullOrEmpty(Folder))
            {
                lock (running)
                {
                    if (!running.TryGetValue(name, out SqlServer server)) running[name] = server = new SqlServer(name);
                    return server;
                }
            }
            if (!File.Exists(ModelFile(name))) return new SqlServer(name);
            using (Stream stream = File.OpenRead(ModelFile(name)))
                return (SqlServer)new BinaryFormatter().Deserialize(stream);
        }

        public void Save()
        {
            Lsn++;
            if (string.IsNullOrEmpty(Folder)) return;
            Directory.CreateDirectory(Folder);
            using (Stream stream = File.Create(ModelFile(Name)))
                new BinaryFormatter().Serialize(stream, this);
        }

        /// <summary>A database with the server's default files (name.mdf, name_log.ldf in the data folder), dbo its owner.</summary>
        public Database NewDatabase(string name, string owner)
        {
            var db = new Database { Name = name, Owner = owner, Id = NextId++ };
            db.Files.Add(new DbFile { Id = 1, Name = name, FileName = Path.Combine(DataPath, name + ".mdf") });
            db.Files.Add(new DbFile { Id = 2, Name = name + "_log", FileName = Path.Combine(DataPath, name + "_log.ldf"), Log = true });
            db.Users.Add(new User { Name = "dbo", Login = owner, Roles = { "db_owner" } });
            return db;
        }

        public Login FindLogin(string name) { return Logins.Find(l => Same(l.Name, name)); }
        public Database FindDatabase(string name) { return Databases.Find(d => Same(d.Name, name)); }
        public Database UsingFile(string fileName, Database except)
        {
            return Databases.Find(d => d != except && d.Files.Any(f => Same(f.FileName, fileName)));
        }

        public static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        /// <summary>An error as SQL Server raises it: its text, its number in Data["Number"].</summary>
        public static Exception Error(int number, string format, params object[] args)
        {
            var error = new Exception(string.Format(format, args));
            error.Data["Number"] = number;
            return error;
        }
    }
}
