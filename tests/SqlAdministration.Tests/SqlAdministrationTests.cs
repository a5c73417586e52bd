/*
 * Exercises the SqlAdministration provider in-process against a SQL Server endpoint named by a
 * fresh server name for each test instance. Request wraps a procedure's data in an executeXml
 * document whose executeData starts with serverName. Run loads that document into MSXML, activates
 * a new provider and calls ProcessRequest, then returns the executeData node, into which the
 * provider writes its results. Fails captures the message of the Exception a rejected request
 * throws, and As adds SQL credentials so that a request runs as a given login. RunFailing instead
 * calls MpfHost's Main on step files, so that a failing last step rolls back the earlier ones.
 */
using System;
using System.IO;
using System.Linq;
using MPFProviderLib;
using MSXML2;
using Xunit;

namespace SqlAdministration.Tests
{
    // Each test has a SQL server of its own (a fresh name) and drives 008's provider as MpfHost does: a request
    // document through ProcessRequest. Without sqlUserName the provider connects with integrated security,
    // as this machine's account, which the SQL Server stand-in knows as a sysadmin.
    public class SqlAdministrationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own server name and
        /// temp folder.
        /// </summary>
        private readonly string server = "sql-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The folder is created when the instance is built and receives the database, backup and
        /// step files. Dispose deletes it recursively.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // Recursive delete removes the files the test wrote along with the folder.
            Directory.Delete(folder, true);
        }

        private string Request(string procedure, string data)
        {
            // serverName always comes first, followed by the procedure's own elements. Every
            // request is typed "write".
            return "<executeXml><context><executeContext procedure=\"" + procedure + "\" type=\"write\"/></context><executeData><serverName>"
                + server + "</serverName>" + data + "</executeData></executeXml>";
        }

        private IXMLDOMNode Run(string procedure, string data)
        {
            DOMDocument doc = new DOMDocumentClass();
            // loadXML returns false on malformed text instead of throwing, so this assert catches
            // bad test data before the provider sees it.
            Assert.True(doc.loadXML(Request(procedure, data)));
            // A new provider is created for every call, so no connection or state carries over
            // from one Run to the next. ActivateProvider must be called before ProcessRequest.
            IProvProvider provider = new Microsoft.Provisioning.Providers.SqlAdministration();
            provider.ActivateProvider(new MpfHost.StepHelper());
            provider.ProcessRequest(doc.documentElement);
            // The provider changes the document in place, so the results are read from the same
            // DOM that was passed in.
            return doc.documentElement.selectSingleNode("executeData");
        }

        private string Fails(string procedure, string data)
        {
            // Assert.Throws requires exactly System.Exception, not a subclass, and returns it so
            // the message can be checked.
            return Assert.Throws<Exception>(() => Run(procedure, data)).Message;
        }

        private static string As(string user, string password)
        {
            // The values are inserted without escaping. When these elements are present, the
            // provider connects as this SQL login instead of using integrated security.
            return "<sqlUserName>" + user + "</sqlUserName><sqlUserPass>" + password + "</sqlUserPass>";
        }

        private string[] Databases(string data = "")
        {
            // Returns the text of each databases/database/name node in the ListAllDatabases
            // result. Passing As(...) makes the list depend on whether that login can connect.
            return Run("ListAllDatabases", data).selectNodes("databases/database/name").Cast<IXMLDOMNode>().Select(n => n.text).ToArray();
        }

        private static string[] File(IXMLDOMNode data, string file)
        {
            // The five values come back in this fixed order, which the expected arrays follow. A
            // missing element would make selectSingleNode return null and .text throw.
            return new[] { "logicalName", "filePath", "fileSize", "fileMaxSize", "fileGrowth" }
                .Select(n => data.selectSingleNode(file + "/" + n).text).ToArray();
        }

        [Fact]
        public void CreateDatabaseReportsItsFilesThenListModifyAndDeleteActOnIt()
        {
            string mdf = Path.Combine(folder, "Shop.mdf"), ldf = Path.Combine(folder, "Shop.ldf");
            IXMLDOMNode data = Run("CreateDatabase", "<name>Shop</name><dataFile><logicalName>Shop_data</logicalName><filePath>" + mdf
                + "</filePath><fileSize>5MB</fileSize><fileMaxSize>50MB</fileMaxSize><fileGrowth>1MB</fileGrowth></dataFile>"
                + "<logFile><logicalName>Shop_log</logicalName><filePath>" + ldf + "</filePath><fileGrowth>10%</fileGrowth></logFile>");
            // Sizes are reported in KB: 5MB becomes 5 × 1024 = 5120 KB, 50MB becomes 51200 KB, and
            // 1MB becomes 1024 KB.
            Assert.Equal(new[] { "Shop_data", mdf, "5120 KB", "51200 KB", "1024 KB" }, File(data, "dataFile"));
            // The log file was given no size or maximum, so it reports 1024 KB and "Unlimited".
            // Its percent growth stays as "10%".
            Assert.Equal(new[] { "Shop_log", ldf, "1024 KB", "Unlimited", "10%" }, File(data, "logFile"));
            Assert.Contains("Shop", Databases());
            Assert.Contains("Database 'Shop' already exists", Fails("CreateDatabase", "<name>Shop</name>"));
            // A different database name still fails when it reuses an existing data file path.
            Assert.Contains("already exists", Fails("CreateDatabase", "<name>Other</name><dataFile><filePath>" + mdf + "</filePath></dataFile>"));

            data = Run("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop_data</logicalName><newLogicalName>Shop_main</newLogicalName><fileSize>10MB</fileSize>");
            // The rename and the growth to 10MB (10240 KB) take effect, while the path, the
            // maximum and the growth are unchanged.
            Assert.Equal(new[] { "Shop_main", mdf, "10240 KB", "51200 KB", "1024 KB" }, File(data, "dataFile"));
            // Asking for the same 10MB again is refused, so a new size must exceed the current
            // one.
            Assert.Contains("less than or equal to current size",
                Fails("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop_main</logicalName><fileSize>10MB</fileSize>"));
            // After the rename, the old logical name no longer resolves.
            Assert.Contains("File 'Shop_data' does not exist",
                Fails("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop_data</logicalName><fileSize>20MB</fileSize>"));

            Run("DeleteDatabase", "<name>Shop</name>");
            Assert.DoesNotContain("Shop", Databases());
            Assert.Contains("does not exist", Fails("DeleteDatabase", "<name>Shop</name>"));
        }

        [Fact]
        public void LoginsConnectOnlyWithTheirPasswordAndNoLongerOnceDropped()
        {
            Run("AddLogin", "<name>bob</name><password>pw1</password>");
            // "master" is listed only if the new login can connect with its own password.
            Assert.Contains("master", Databases(As("bob", "pw1")));
            Assert.Contains("Login failed for user 'bob'", Fails("ListAllDatabases", As("bob", "wrong")));
            Assert.Contains("already exists", Fails("AddLogin", "<name>bob</name><password>x</password>"));
            // A login without server rights cannot add other logins.
            Assert.Contains("permission", Fails("AddLogin", "<name>eve</name><password>x</password>" + As("bob", "pw1")));
            Run("DropLogin", "<name>bob</name>");
            // After DropLogin, even the correct password no longer connects.
            Assert.Contains("Login failed", Fails("ListAllDatabases", As("bob", "pw1")));
            Assert.Contains("'bob' is not a valid login", Fails("DropLogin", "<name>bob</name>"));

            // GrantLogin takes a domain-qualified Windows name, and the next two asserts show that
            // duplicates and names without a backslash are refused.
            Run("GrantLogin", "<loginName>CORP\\alice</loginName>");
            Assert.Contains("already exists", Fails("GrantLogin", "<loginName>CORP\\alice</loginName>"));
            Assert.Contains("not a valid Windows NT name", Fails("GrantLogin", "<loginName>alice</loginName>"));
            // DropLogin does not accept a Windows login, so RevokeLogin removes it below.
            Assert.Contains("not a valid login", Fails("DropLogin", "<name>CORP\\alice</name>"));
            Run("RevokeLogin", "<loginName>CORP\\alice</loginName>");
            Assert.Contains("not a valid login", Fails("RevokeLogin", "<loginName>CORP\\alice</loginName>"));
        }

        [Fact]
        public void PasswordIsSetByAnAdminAndChangedOnlyWithTheOldOne()
        {
            Run("AddLogin", "<name>carol</name><password>first</password>");
            // SetPassword runs under the integrated sysadmin account and needs no old password.
            Run("SetPassword", "<name>carol</name><newPassword>second</newPassword>");
            Assert.Contains("Login failed", Fails("ListAllDatabases", As("carol", "first")));
            // ChangePassword, run as the login itself, checks oldPassword against the current
            // password, which SetPassword has already replaced.
            Assert.Contains("Old (current) password incorrect", Fails("ChangePassword",
                "<name>carol</name><oldPassword>first</oldPassword><newPassword>third</newPassword>" + As("carol", "second")));
            Run("ChangePassword", "<name>carol</name><oldPassword>second</oldPassword><newPassword>third</newPassword>" + As("carol", "second"));
            Assert.Contains("master", Databases(As("carol", "third")));
            // A login without admin rights cannot set another login's password.
            Assert.Contains("permission", Fails("SetPassword", "<name>sa</name><newPassword>x</newPassword>" + As("carol", "third")));
        }

        [Fact]
        public void DatabaseAccessLetsALoginInAndItsRoleDecidesWhatItMayDoThere()
        {
            Run("CreateDatabase", "<name>Shop</name>");
            Run("AddLogin", "<name>dave</name><password>pw</password>");
            Run("AddLogin", "<name>erin</name><password>pw</password>");
            string asDave = "<database>Shop</database>" + As("dave", "pw");
            // The database element also chooses the database to connect to. The login has no user
            // in Shop yet, so the connection itself fails.
            Assert.Contains("Cannot open database \"Shop\"", Fails("GrantDBAccess", "<name>erin</name>" + asDave));

            Run("GrantDBAccess", "<name>dave</name><database>Shop</database>");
            Assert.Contains("already exists", Fails("GrantDBAccess", "<name>dave</name><database>Shop</database>"));
            // Once it is a user in Shop, the login can connect but still lacks the rights to grant
            // access.
            Assert.Contains("permission", Fails("GrantDBAccess", "<name>erin</name>" + asDave));
            Run("AddUserToRole", "<name>dave</name><role>db_owner</role><database>Shop</database>");
            // db_owner membership lets this login grant access to another login.
            Run("GrantDBAccess", "<name>erin</name>" + asDave);
            Run("RemoveUserFromRole", "<name>dave</name><role>db_owner</role><database>Shop</database>");
            // After db_owner is removed, the same login can no longer revoke that access.
            Assert.Contains("permission", Fails("RevokeDBAccess", "<name>erin</name>" + asDave));
            Assert.Contains("role 'db_none' does not exist", Fails("AddUserToRole", "<name>dave</name><role>db_none</role><database>Shop</database>"));

            Run("RevokeDBAccess", "<name>dave</name><database>Shop</database>");
            // With its own access revoked, the login cannot open Shop at all.
            Assert.Contains("Cannot open database", Fails("RevokeDBAccess", "<name>erin</name>" + asDave));
            Assert.Contains("User 'dave' does not exist", Fails("RevokeDBAccess", "<name>dave</name><database>Shop</database>"));

            // A Windows login gets a user of its own full name, and is revoked by it.
            Run("GrantLogin", "<loginName>CORP\\frank</loginName>");
            Run("GrantDBAccess", "<name>CORP\\frank</name><database>Shop</database>");
            Run("RevokeDBAccess", "<name>CORP\\frank</name><database>Shop</database>");
        }

        [Fact]
        public void TwoBackupsListAsTwoSetsAndRestoreBringsTheChosenOneBack()
        {
            string bak = Path.Combine(folder, "Shop.bak"), file = "<filePath>" + bak + "</filePath>";
            Run("CreateDatabase", "<name>Shop</name>");
            // overwrite 1 starts the backup file afresh, and overwrite 0 on the second backup
            // appends a second set.
            Run("BackupDBToDisk", "<name>Shop</name>" + file + "<description>first</description><overwrite>1</overwrite>");
            Run("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop</logicalName><fileSize>8MB</fileSize>");
            Run("BackupDBToDisk", "<name>Shop</name>" + file + "<description>second</description><overwrite>0</overwrite>");
            // Lists each backup set in the file as "position description database", for example "1
            // first Shop".
            string[] Sets() => Run("ListBackupInformation", file).selectNodes("backups/backup").Cast<IXMLDOMNode>()
                .Select(b => b.selectSingleNode("position").text + " " + b.selectSingleNode("backupDescription").text + " "
                    + b.selectSingleNode("databaseName").text).ToArray();
            Assert.Equal(new[] { "1 first Shop", "2 second Shop" }, Sets());

            Run("DeleteDatabase", "<name>Shop</name>");
            // Restores the first set, taken before the data file was grown.
            Run("RestoreDBFromDisk", "<name>Shop</name>" + file + "<position>1</position>");
            Assert.Contains("Shop", Databases());
            // The first set holds the data file before it grew to 8MB.
            Run("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop</logicalName><fileSize>8MB</fileSize>");
            // Without a position, restoring under the new name Copy fails because the files
            // recorded in the backup are in use by the restored Shop.
            Assert.Contains("being used by database 'Shop'", Fails("RestoreDBFromDisk", "<name>Copy</name>" + file));

            // overwrite 1 replaces both earlier sets, leaving only set 1.
            Run("BackupDBToDisk", "<name>Shop</name>" + file + "<description>third</description><overwrite>1</overwrite>");
            Assert.Equal(new[] { "1 third Shop" }, Sets());
            // Set 2 disappeared when the file was overwritten.
            Assert.Contains("Cannot find file ID 2", Fails("RestoreDBFromDisk", "<name>Shop</name>" + file + "<position>2</position>"));
            Assert.Contains("Cannot open backup device", Fails("ListBackupInformation", "<filePath>" + bak + ".none</filePath>"));
        }

        [Fact]
        public void AFailingStepRollsBackTheCompletedStepsOfTheTransaction()
        {
            string[] steps = {
                Request("CreateDatabase", "<name>Shop</name>"),
                Request("AddLogin", "<name>gina</name><password>pw</password>"),
                Request("GrantDBAccess", "<name>gina</name><database>Shop</database>"),
                Request("AddUserToRole", "<name>gina</name><role>db_owner</role><database>Shop</database>"),
                Request("GrantLogin", "<loginName>CORP\\hal</loginName>"),
                Request("ListAllDatabases", ""), // no Rollback handler: nothing to undo
                Request("DropLogin", "<name>nobody</name>"),
            };
            // RunFailing names the files step0 to step6, so the seventh request, the DropLogin of
            // an unknown login, is step6.xml.
            Assert.Equal("Step " + Path.Combine(folder, "step6.xml") + " failed: 'nobody' is not a valid login or you do not have permission.", RunFailing(steps));
            // The rollback undid CreateDatabase, AddLogin and the access granted to that login.
            Assert.DoesNotContain("Shop", Databases());
            Assert.Contains("Login failed", Fails("ListAllDatabases", As("gina", "pw")));
            // This succeeds only because the GrantLogin step was rolled back; otherwise it would
            // fail with "already exists".
            Run("GrantLogin", "<loginName>CORP\\hal</loginName>");
        }

        // Runs the steps as one request through MpfHost, whose last step fails; returns what it wrote to stderr.
        private string RunFailing(params string[] steps)
        {
            // Main's arguments are the provider assembly path, the provider type name and then one
            // file per step, in run order.
            var args = new[] { typeof(Microsoft.Provisioning.Providers.SqlAdministration).Assembly.Location,
                typeof(Microsoft.Provisioning.Providers.SqlAdministration).FullName }.ToList();
            for (int i = 0; i < steps.Length; i++)
            {
                args.Add(Path.Combine(folder, "step" + i + ".xml"));
                // Each step's document is written to its own file in the test folder, so the
                // failure message names a path the test can predict.
                System.IO.File.WriteAllText(args.Last(), steps[i]);
            }
            // Main writes to the process-wide Console. Both writers are saved here and restored in
            // finally, even if Main throws.
            TextWriter output = Console.Out, error = Console.Error;
            var errors = new StringWriter();
            int result;
            try
            {
                // Stdout is thrown away, and only stderr is kept and returned.
                Console.SetOut(new StringWriter());
                Console.SetError(errors);
                result = MpfHost.Program.Main(args.ToArray());
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
            // Exit code 1 means a step failed, which every caller here requires.
            Assert.Equal(1, result);
            return errors.ToString().Trim();
        }

        [Fact]
        public void ARolledBackModifyDatabaseFileSetsTheFileBackButForItsSize()
        {
            string mdf = Path.Combine(folder, "Shop.mdf"), ldf = Path.Combine(folder, "Shop.ldf");
            // The data file has no fileSize, so it starts at the default size. Its maximum is 50MB
            // and its growth 1MB.
            Run("CreateDatabase", "<name>Shop</name><dataFile><logicalName>Shop_data</logicalName><filePath>" + mdf + "</filePath><fileMaxSize>50MB</fileMaxSize>"
                + "<fileGrowth>1MB</fileGrowth></dataFile><logFile><logicalName>Shop_log</logicalName><filePath>" + ldf + "</filePath></logFile>");
            // The message starts with the path of step2.xml, so only its end is compared.
            Assert.EndsWith("failed: 'nobody' is not a valid login or you do not have permission.", RunFailing(
                Request("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop_data</logicalName><newLogicalName>Shop_main</newLogicalName><filePath>"
                    + mdf + ".new</filePath><fileSize>10MB</fileSize><fileMaxSize>Unlimited</fileMaxSize><fileGrowth>10%</fileGrowth>"),
                Request("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop_log</logicalName><fileMaxSize>90MB</fileMaxSize><fileGrowth>2MB</fileGrowth>"),
                Request("DropLogin", "<name>nobody</name>")));
            // Growing the log to 2MB runs outside any transaction, and its result reports both
            // files as they now are.
            IXMLDOMNode data = Run("ModifyDatabaseFile", "<name>Shop</name><logicalName>Shop_log</logicalName><fileSize>2MB</fileSize>");
            // The rollback restored the name, path, maximum and growth, but the data file keeps
            // the 10MB (10240 KB) it was grown to.
            Assert.Equal(new[] { "Shop_data", mdf, "10240 KB", "51200 KB", "1024 KB" }, File(data, "dataFile"));
            // The log's maximum and growth are back to their defaults, "Unlimited" and "10%". The
            // size of 2048 KB comes from the call just above.
            Assert.Equal(new[] { "Shop_log", ldf, "2048 KB", "Unlimited", "10%" }, File(data, "logFile"));
        }
    }
}
