// Stand-in for System.Data.SqlClient.SqlConnection to SQL Server, for 008 (compiled into it off Windows only,
// shadowing the framework's class by name). Open checks the login against the server's model (SqlServer.cs):
// a SQL login by its password, integrated security as this machine's account (DOMAIN\user); then the database,
// which the login must have a user in (or guest), unless it is a sysadmin.
using System;
using System.Data.SqlClient;

namespace Microsoft.Provisioning.Providers
{
    public class SqlConnection
    {
        internal SqlServer Server;
        internal SqlServer.Login Login;
        internal SqlServer.Database Database;

        public string ConnectionString { get; set; }

        public void Open()
        {
            if (Server != null)
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            var builder = new SqlConnectionStringBuilder(ConnectionString);
            SqlServer server = SqlServer.Load(builder.DataSource);
            string user = builder.IntegratedSecurity ? SqlServer.WindowsAccount : builder.UserID;
            SqlServer.Login login = server.FindLogin(user);
            if (login == null || login.Windows != builder.IntegratedSecurity || !login.Windows && login.Password != builder.Password)
                throw SqlServer.Error(18456, "Login failed for user '{0}'.", user);
            string catalog = builder.InitialCatalog.Length > 0 ? builder.InitialCatalog : login.DefaultDb;
            SqlServer.Database db = server.FindDatabase(catalog);
            if (db == null || !login.SysAdmin && db.UserOf(login.Name) == null && db.FindUser("guest") == null)
                throw SqlServer.Error(4060, "Cannot open database \"{0}\" requested by the login. The login failed.", catalog);
            Server = server;
            Login = login;
            Database = db;
        }

        public void Close()
        {
            Server = null;
        }
    }
}
