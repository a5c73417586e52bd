/*
 * Exposes SQL Server administration tasks as provider methods: creating, altering, dropping,
 * listing, backing up and restoring databases, and managing logins, database users, role
 * membership and passwords. Each public handler reads its inputs from the request's executeData
 * element and calls BuildConnection, which replaces the shared databaseConnection field. It then
 * calls one private helper, which runs either a built T-SQL statement or a system stored
 * procedure. The helpers open that connection themselves. The statement and procedure runners
 * close it at once, but the runners that return a reader leave it open until the caller has copied
 * the rows into the request document. Handlers that can be undone save their inputs with
 * ProviderHelper.SetRollbackData, and the matching rollback handler reads them back to reverse the
 * change.
 */
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Provisioning.ProviderBase;

using System.Data;
using System.Data.SqlClient;

using MSXML2;



namespace Microsoft.Provisioning.Providers 
{ 
    /////////////////////////////////////////////////////////////////////
    //
    //  THE SQL ADMINISTRATION PROVISIONING PROVIDER
    //
    /////////////////////////////////////////////////////////////////////
	public class SqlAdministration : ManagedBase
	{

        //  local variables for usage within this provider
        private SqlConnection databaseConnection;


        /// <summary>
        ///  A constructor that initializes the super class
        /// </summary>
        public SqlAdministration():base()
        {
        }


        /// <summary>
        ///  ExecOp method list
        ///  Each method accepts input, builds SQL stubs and runs requests.
        /// </summary>

        #region ExecOp method list

        ///////////////////////////////////////////////////////////////////////
        //
        //  Creates a database
        //  <executeXml xmlns="">
	    //      <executeData>
		//          <name></name>
		//          <serverName></serverName>
		//          <sqlUserName></sqlUserName>
		//          <sqlUserPass></sqlUserPass>
		//          <dataFile>
		//	            <logicalName></logicalName>
		//	            <filePath></filePath>
		//	            <fileSize></fileSize>
		//	            <fileMaxSize></fileMaxSize>
		//	            <fileGrowth></fileGrowth>
		//          </dataFile>
		//          <logFile>
        //              <logicalName></logicalName>
		//              <filePath></filePath>
		//              <fileSize></fileSize>
		//              <fileMaxSize></fileMaxSize>
		//              <fileGrowth></fileGrowth>
		//          </logFile>
	    //      </executeData>
        //  </executeXml>

        [ProviderMethod("CreateDatabase",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Allows MPF to create a database")]
        public void CreateDatabaseExecute(MSXML2.IXMLDOMNode node)
        {
            // Reads the inputs from executeData, points the shared connection at master on the
            // server, then builds and runs CREATE DATABASE and stores rollback data.
            // CreateDatabase also writes the files the server actually created into the dataFile
            // and logFile elements of this same request node. The caller therefore sees the final
            // names, paths and sizes even when it sent none. If the request has no executeData
            // element, this is null and the first GetRequiredElementValue call throws a
            // NullReferenceException.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            // database input
            string databaseName     = GetRequiredElementValue(executeData, "name");
            string serverName       = GetRequiredElementValue(executeData, "serverName");
            // Credentials are optional. An empty sqlUserName makes BuildConnection use Windows
            // integrated security instead of a SQL login, and sqlUserPass is then ignored.
            string sqlUserName      = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass      = GetOptionalElementValue(executeData, "sqlUserPass");

            // data file input
            string dataLogicalName  = GetOptionalElementValue(executeData, "dataFile/logicalName");
            // Every data file value is optional, but CreateDatabase adds the ON clause only when
            // filePath is non-empty. A logical name, size, max size or growth sent without a path
            // is therefore not passed to the server.
            string dataFilePath     = GetOptionalElementValue(executeData, "dataFile/filePath");
            string dataFileSize     = GetOptionalElementValue(executeData, "dataFile/fileSize");
            string dataFileMaxSize  = GetOptionalElementValue(executeData, "dataFile/fileMaxSize");
            string dataFileGrowth   = GetOptionalElementValue(executeData, "dataFile/fileGrowth");

            // log file input
            string logLogicalName   = GetOptionalElementValue(executeData, "logFile/logicalName");
            // As with the data file, the log settings reach the statement only when
            // logFile/filePath is non-empty; otherwise the LOG ON clause is left out entirely.
            string logFilePath      = GetOptionalElementValue(executeData, "logFile/filePath");
            string logFileSize      = GetOptionalElementValue(executeData, "logFile/fileSize");
            string logFileMaxSize   = GetOptionalElementValue(executeData, "logFile/fileMaxSize");
            string logFileGrowth    = GetOptionalElementValue(executeData, "logFile/fileGrowth");

            // build the connection parameters
            BuildConnection( serverName, "", sqlUserName, sqlUserPass);

            // create the database
            CreateDatabase( executeData, 
                            databaseName,
                            dataLogicalName,
                            dataFilePath,
                            dataFileSize,
                            dataFileMaxSize,
                            dataFileGrowth,
                            logLogicalName,
                            logFilePath,
                            logFileSize,
                            logFileMaxSize,
                            logFileGrowth);

            // set the rollback data
            ProviderHelper.SetRollbackData("name", databaseName);
            // Rollback data is recorded only after CreateDatabase has returned without throwing.
            // Empty credentials are stored as empty strings, so the rollback handler again selects
            // integrated security. These keys must match the ones CreateDatabaseRollback reads.
            ProviderHelper.SetRollbackData("serverName", serverName);
            ProviderHelper.SetRollbackData("sqlUserName", sqlUserName);
            ProviderHelper.SetRollbackData("sqlUserPass", sqlUserPass);
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  Handles a rollback for a database creation
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("CreateDatabase",
                        ProviderHandlerType.Rollback,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Allows MPF to create a database")]
        public void CreateDatabaseRollback(MSXML2.IXMLDOMNode node)
        {
            // get the rollback elements
            string databaseName     = ProviderHelper.GetRollbackData("name").ToString();
            // The values come from the rollback data stored by CreateDatabaseExecute under the
            // same keys; the node passed in is not read. ToString gives back the saved strings, so
            // an empty sqlUserName again leads to integrated security. DeleteDatabase then removes
            // the database, forcing it into single-user mode first.
            string serverName       = ProviderHelper.GetRollbackData("serverName").ToString();
            string sqlUserName      = ProviderHelper.GetRollbackData("sqlUserName").ToString();
            string sqlUserPass      = ProviderHelper.GetRollbackData("sqlUserPass").ToString();

            // build the connection parameters
            BuildConnection( serverName, "", sqlUserName, sqlUserPass);

            // remove the database
            DeleteDatabase( databaseName );
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  Modifies the settings of a database file, either log or data 
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("ModifyDatabaseFile",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Allows MPF to modify a database file (data or log)")]
        public void ModifyDatabaseFileExecute(MSXML2.IXMLDOMNode node)
        {

            // Changes one file of a database, picked by its current logical name, and prepares
            // rollback data that can restore the file's previous settings. The order matters. The
            // current settings are read into the request and copied into locals before the ALTER
            // runs, because the ALTER path rereads the files and overwrites those same elements.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string databaseName     = GetRequiredElementValue(executeData, "name");
            string serverName       = GetRequiredElementValue(executeData, "serverName");
            // logicalName is required because it picks the file to change. Every other setting is
            // optional and is left out of the ALTER statement when empty, so only the settings
            // given are changed.
            string logicalName      = GetRequiredElementValue(executeData, "logicalName");
            string sqlUserName      = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass      = GetOptionalElementValue(executeData, "sqlUserPass");
            string newLogicalName   = GetOptionalElementValue(executeData, "newLogicalName");
            string filePath         = GetOptionalElementValue(executeData, "filePath");
            string fileSize         = GetOptionalElementValue(executeData, "fileSize");
            string fileMaxSize      = GetOptionalElementValue(executeData, "fileMaxSize");
            string fileGrowth       = GetOptionalElementValue(executeData, "fileGrowth");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // read the file as it is before the change, for the rollback
            ReadDatabaseFiles(executeData, databaseName);
            // ReadDatabaseFiles has just filled both dataFile and logFile from the server. The
            // data file is kept when its logical name equals the requested one, compared
            // case-insensitively after trimming the request value; any other name selects logFile
            // with no further check. Example: a request value of " provtest_data " against a
            // dataFile name of "ProvTest_Data" compares equal, so dataFile is used.
            MSXML2.IXMLDOMNode fileNode = executeData.selectSingleNode("dataFile");
            if (String.Compare(GetOptionalElementValue(fileNode, "logicalName"), logicalName.Trim(), true, CultureInfo.InvariantCulture) != 0)
            {
                fileNode = executeData.selectSingleNode("logFile");
            }
            // These reads must happen before ModifyDatabaseFile runs. That method calls
            // ReadDatabaseFiles again, which rewrites the text of the same fileNode element with
            // the new settings, so reading afterwards would give the changed values.
            string oldLogicalName   = GetOptionalElementValue(fileNode, "logicalName");
            string oldFilePath      = GetOptionalElementValue(fileNode, "filePath");
            string oldFileMaxSize   = GetOptionalElementValue(fileNode, "fileMaxSize");
            string oldFileGrowth    = GetOptionalElementValue(fileNode, "fileGrowth");

            // modify the database file
            ModifyDatabaseFile( executeData, 
                                databaseName,
                                logicalName,
                                newLogicalName,
                                filePath,
                                fileSize,
                                fileMaxSize,
                                fileGrowth);


            // set the rollback data: the file, by the name the change left it with, gets back its
            // name (when renamed), path, max size and growth; a size cannot shrink, so it stays.
            // sp_HelpDB reports sizes as "1024 KB", which the statement takes as 1024KB.
            ProviderHelper.SetRollbackData("name", databaseName);
            ProviderHelper.SetRollbackData("serverName", serverName);
            ProviderHelper.SetRollbackData("sqlUserName", sqlUserName);
            ProviderHelper.SetRollbackData("sqlUserPass", sqlUserPass);
            // Worked example: renaming "Data1" to "Data2" stores logicalName "Data2" and
            // newLogicalName "Data1". The rollback then runs MODIFY FILE ( NAME=[Data2],
            // NEWNAME='Data1', ...), which addresses the file by its current name and renames it
            // back.
            ProviderHelper.SetRollbackData("logicalName", GetOptionalElementValue(fileNode, "logicalName"));
            ProviderHelper.SetRollbackData("newLogicalName", newLogicalName.Length > 0 ? oldLogicalName : "");
            ProviderHelper.SetRollbackData("filePath", oldFilePath);
            ProviderHelper.SetRollbackData("fileSize", "");
            // Removing spaces is what lets the reported size pass ValidateOptionValue, which
            // rejects spaces. A value that already has no spaces, such as 10%, passes through
            // unchanged.
            ProviderHelper.SetRollbackData("fileMaxSize", oldFileMaxSize.Replace(" ", ""));
            ProviderHelper.SetRollbackData("fileGrowth", oldFileGrowth.Replace(" ", ""));
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  Rollback for changing a database file
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("ModifyDatabaseFile",
                        ProviderHandlerType.Rollback,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Allows MPF to modify a database file (data or log)e")]
        public void ModifyDatabaseFileRollback(MSXML2.IXMLDOMNode node)
        {
            // The executeData of the rollback request is only the place where ModifyDatabaseFile
            // writes the reread file settings after its ALTER. Every value used in the ALTER
            // itself comes from the rollback data. Empty ones, such as fileSize, or newLogicalName
            // when the execute step did not rename, produce no clause.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            // get the rollback elements
            string databaseName     = ProviderHelper.GetRollbackData("name").ToString();
            string serverName       = ProviderHelper.GetRollbackData("serverName").ToString();
            string sqlUserName      = ProviderHelper.GetRollbackData("sqlUserName").ToString();
            string sqlUserPass      = ProviderHelper.GetRollbackData("sqlUserPass").ToString();
            string logicalName      = ProviderHelper.GetRollbackData("logicalName").ToString();
            // This is non-empty only when the execute step renamed the file. In that case it holds
            // the old name, and the rollback renames the file back to it.
            string newLogicalName   = ProviderHelper.GetRollbackData("newLogicalName").ToString();
            // filePath, fileMaxSize and fileGrowth hold the values read before the change. The
            // rollback therefore sets all three back, even those the execute step left untouched,
            // which rewrites them to the values they already had.
            string filePath         = ProviderHelper.GetRollbackData("filePath").ToString();
            string fileSize         = ProviderHelper.GetRollbackData("fileSize").ToString();
            string fileMaxSize      = ProviderHelper.GetRollbackData("fileMaxSize").ToString();
            string fileGrowth       = ProviderHelper.GetRollbackData("fileGrowth").ToString();

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // modify the database file
            ModifyDatabaseFile(executeData, 
                                databaseName,
                                logicalName,
                                newLogicalName,
                                filePath,
                                fileSize,
                                fileMaxSize,
                                fileGrowth);
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  Deletes a database
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("DeleteDatabase",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Allows MPF to delete a database")]
        public void DeleteDatabaseExecute(MSXML2.IXMLDOMNode node)
        {
            // Drops the named database while connected to master, because a session using a
            // database cannot drop it. No rollback data is stored here, so this provider does not
            // recreate a dropped database.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string databaseName     = GetRequiredElementValue(executeData, "name");
            string serverName       = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName      = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass      = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // delete the database
            DeleteDatabase(databaseName);
        }



        ///////////////////////////////////////////////////////////////////////
        //
        //  Lists all databases on a specified server
        //  <executeXml xmlns="">
        //      <executeData>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("ListAllDatabases",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Returns a listing of all databases on a specified server")]
        public void ListAllDatabasesExecute(MSXML2.IXMLDOMNode node)
        {   
            // The result is returned through the request document, not a return value.
            // ListAllDatabases appends a databases element to executeData, with one database child
            // for each row that sp_HelpDB reports.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // list the databases
            ListAllDatabases(executeData);
        }


 
        ///////////////////////////////////////////////////////////////////////
        //
        //  Adds a SQL login to a specified server, optional -- set a default db
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <password></password>
        //          <serverName></serverName>
        //          <defaultDB></defaultDB>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("AddLogin",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Adds a SQL login to a specified server")]
        public void AddLoginExecute(MSXML2.IXMLDOMNode node)
        {
            // defaultDB picks the AddLogin overload. When non-empty it is passed as @defdb to
            // sp_AddLogin; when empty the parameter is left out and the procedure's own default
            // applies.
            string defaultDB = "";
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            // The password must be present and non-empty. AddLogin trims it before sending, so
            // leading or trailing spaces do not become part of the stored password.
            string password     = GetRequiredElementValue(executeData, "password");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");
            defaultDB           = GetOptionalElementValue(executeData, "defaultDB");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // add the SQL loginname
            if (defaultDB.Length > 0)
            {
                AddLogin(name, password, defaultDB);
            }
            else
            {
                AddLogin(name, password);
            }

            // set the rollback elements
            ProviderHelper.SetRollbackData("name", name);
            // Only the login name and the connection values are saved. AddLoginRollback removes
            // the login by name through sp_DropLogin, which does not need the password.
            ProviderHelper.SetRollbackData("serverName", serverName);
            ProviderHelper.SetRollbackData("sqlUserName", sqlUserName);
            ProviderHelper.SetRollbackData("sqlUserPass", sqlUserPass);
        }



        
        ///////////////////////////////////////////////////////////////////////
        //
        //  Handles a rollback for a failed addition of a login
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <password></password>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("AddLogin",
                        ProviderHandlerType.Rollback,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Rolls back a failed call to add a SQL login")]
        public void AddLoginRollback(MSXML2.IXMLDOMNode node)
        {
            // get the rollback elements
            string name         = ProviderHelper.GetRollbackData("name").ToString();
            // Undoes AddLoginExecute by dropping the login it created, connecting with the server
            // and credentials saved at that time.
            string serverName   = ProviderHelper.GetRollbackData("serverName").ToString();
            string sqlUserName  = ProviderHelper.GetRollbackData("sqlUserName").ToString();
            string sqlUserPass  = ProviderHelper.GetRollbackData("sqlUserPass").ToString();

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // delete the SQL loginname
            DropLogin(name);
        }




        ///////////////////////////////////////////////////////////////////////
        //
        //  Adds a NT/2000 account to a SQL server
        //  <executeXml xmlns="">
        //      <executeData>
        //          <loginName></loginName>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("GrantLogin",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Adds a NT/2000 acct to a SQL server")]
        public void GrantLoginExecute(MSXML2.IXMLDOMNode node)
        {
            // loginName is an existing Windows account name handed to sp_GrantLogin.
            // AddLoginExecute is different: it creates a SQL Server login with its own password.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string loginName    = GetRequiredElementValue(executeData, "loginName");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // grant the NT loginname
            GrantLogin(loginName);

            // set the rollback elements
            ProviderHelper.SetRollbackData("loginName", loginName);
            // GrantLoginRollback reads back these exact keys and revokes the same account on the
            // same server.
            ProviderHelper.SetRollbackData("serverName", serverName);
            ProviderHelper.SetRollbackData("sqlUserName", sqlUserName);
            ProviderHelper.SetRollbackData("sqlUserPass", sqlUserPass);
        }





        ///////////////////////////////////////////////////////////////////////
        //
        //  Handles a rollback for a failed addition of a NT login
        //  <executeXml xmlns="">
        //      <executeData>
        //          <loginName></loginName>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("GrantLogin",
                        ProviderHandlerType.Rollback,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Rolls back a failed call to add a NT/2000 account")]
        public void GrantLoginRollback(MSXML2.IXMLDOMNode node)
        {
            // get the rollback elements
            string loginName    = ProviderHelper.GetRollbackData("loginName").ToString();
            // Reverses GrantLoginExecute with sp_RevokeLogin, using the account name and
            // connection values saved by the execute step.
            string serverName   = ProviderHelper.GetRollbackData("serverName").ToString();
            string sqlUserName  = ProviderHelper.GetRollbackData("sqlUserName").ToString();
            string sqlUserPass  = ProviderHelper.GetRollbackData("sqlUserPass").ToString();

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // drop the NT loginname
            RevokeLogin(loginName);
        }
        


       
        ///////////////////////////////////////////////////////////////////////
        //
        //  Removes a SQL user account
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("DropLogin",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Removes a SQL user account")]
        public void DropLoginExecute(MSXML2.IXMLDOMNode node)
        {
            // Removes a SQL Server login by name while connected to master. No rollback data is
            // stored, so the dropped login is not recreated.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // drop the SQL loginname
            DropLogin(name);
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  Removes  NT/2000 account from SQL
        //  <executeXml xmlns="">
        //      <executeData>
        //          <loginName></loginName>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("RevokeLogin",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Removes a NT/2000 account from SQL")]
        public void RevokeLoginExecute(MSXML2.IXMLDOMNode node)
        {
            // Removes a Windows account's server access with sp_RevokeLogin. This is the same step
            // GrantLoginRollback performs, but here it is the requested operation and leaves
            // nothing to roll back.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string loginName    = GetRequiredElementValue(executeData, "loginName");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // drop the NT loginname
            RevokeLogin(loginName);
        }




        ///////////////////////////////////////////////////////////////////////
        //
        //  Adds a user to a role on a database
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <database>ProvTest</database>
        //          <role>db_owner</role>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("AddUserToRole",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Adds a user to a role on a database")]
        public void AddUserToRoleExecute(MSXML2.IXMLDOMNode node)
        {
            // The database element becomes the connection's initial catalog, because
            // sp_addrolemember works on the roles and users of the current database. Both name and
            // role are passed to it trimmed.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string role         = GetRequiredElementValue(executeData, "role");
            string database     = GetRequiredElementValue(executeData, "database");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, database, sqlUserName, sqlUserPass);

            // add a user to a role
            AddUserToRole(name, role);

            // set the rollback elements
            ProviderHelper.SetRollbackData("name", name);
            // database is saved with the rest so that AddUserToRoleRollback reconnects to the same
            // database before it calls sp_droprolemember.
            ProviderHelper.SetRollbackData("role", role);
            ProviderHelper.SetRollbackData("database", database);
            ProviderHelper.SetRollbackData("serverName", serverName);
            ProviderHelper.SetRollbackData("sqlUserName", sqlUserName);
            ProviderHelper.SetRollbackData("sqlUserPass", sqlUserPass);
        }




        ///////////////////////////////////////////////////////////////////////
        //
        //  Rolls back a failed call to add a user to a db role
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <database>ProvTest</database>
        //          <role>db_owner</role>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("AddUserToRole",
                        ProviderHandlerType.Rollback,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Rolls back a failed call to add a user to a db role")]
        public void AddUserToRoleRollback(MSXML2.IXMLDOMNode node)
        {
            // get the rollback elements
            string name         = ProviderHelper.GetRollbackData("name").ToString();
            // Undoes AddUserToRoleExecute by removing the same member from the same role. It
            // reconnects to the saved database, since role membership is per database.
            string role         = ProviderHelper.GetRollbackData("role").ToString();
            string database     = ProviderHelper.GetRollbackData("database").ToString();
            string serverName   = ProviderHelper.GetRollbackData("serverName").ToString();
            string sqlUserName  = ProviderHelper.GetRollbackData("sqlUserName").ToString();
            string sqlUserPass  = ProviderHelper.GetRollbackData("sqlUserPass").ToString();

            // build the connection parameters
            BuildConnection(serverName, database, sqlUserName, sqlUserPass);

            // drop the user from the DB role
            RemoveUserFromRole(name, role);
        }


        ///////////////////////////////////////////////////////////////////////
        //
        //  Removes a user from a db role
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <database>ProvTest</database>
        //          <role>db_owner</role>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("RemoveUserFromRole",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Removes a user from a db role")]
        public void RemoveUserFromRoleExecute(MSXML2.IXMLDOMNode node)
        {
            // Connects to the given database and removes the member from the role with
            // sp_droprolemember. No rollback data is stored.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string role         = GetRequiredElementValue(executeData, "role");
            string database     = GetRequiredElementValue(executeData, "database");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, database, sqlUserName, sqlUserPass);

            // remove a user from a role
            RemoveUserFromRole(name, role);
        }




        ///////////////////////////////////////////////////////////////////////
        //
        //  Backs up a database to a disk file
        //  <executeXml xmlns="">
        //    <executeData>
        //      <name>ProvTest</name>
        //      <filePath>d:\ProvTest.bak</filePath>
        //      <description>A test backup</description>
        //      <overwrite>1</overwrite>
        //      <serverName></serverName>
        //      <sqlUserName></sqlUserName>
        //      <sqlUserPass></sqlUserPass>
        //    </executeData>
        //  </executeXml>

        [ProviderMethod("BackupDBToDisk",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Backs up a db to a disk file")]
        public void BackupDBToDiskExecute(MSXML2.IXMLDOMNode node)
        {
            // overwrite is required, but only the exact text "1" selects INIT. Any other non-empty
            // text, such as "0", "true" or " 1", leaves it false, and the backup is appended with
            // NOINIT.
            bool overwrite = false;
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string filePath     = GetRequiredElementValue(executeData, "filePath");
            // description is required and must not be empty; it becomes the DESCRIPTION of the
            // backup set, escaped for the string literal.
            string description  = GetRequiredElementValue(executeData, "description");
            string strOverwrite = GetRequiredElementValue(executeData, "overwrite");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            if (strOverwrite == "1")
            {
                overwrite = true;
            }

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // backup the db to the disk
            BackupDBToDisk(name, filePath, description, overwrite);
        }



        ///////////////////////////////////////////////////////////////////////
        //
        //  Lists the backup header information in a backup file
        //  <executeXml xmlns="">
        //    <executeData>
        //      <filePath>d:\ProvTest.bak</filePath>
        //      <serverName></serverName>
        //      <sqlUserName></sqlUserName>
        //      <sqlUserPass></sqlUserPass>
        //    </executeData>
        //  </executeXml>

        [ProviderMethod("ListBackupInformation",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Lists the backup header information in a backup file")]
        public void ListBackupInformationExecute(MSXML2.IXMLDOMNode node)
        {
            // RESTORE HEADERONLY reads the file on the server's file system, so filePath is
            // resolved by the SQL Server machine, not by this process. The backups element with
            // one child per backup set is appended to executeData.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string filePath     = GetRequiredElementValue(executeData, "filePath");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");
            string position     = GetOptionalElementValue(executeData, "position");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // list the db backup information
            ListBackupInformation(executeData, filePath);
        }



        ///////////////////////////////////////////////////////////////////////
        //
        //  restores a db from a backup file to a given server
        //  <executeXml xmlns="">
        //    <executeData>
        //      <name>ProvTest</name>
        //      <filePath>d:\ProvTest.bak</filePath>
        //      <position>1</position>
        //      <serverName></serverName>
        //      <sqlUserName></sqlUserName>
        //      <sqlUserPass></sqlUserPass>
        //    </executeData>
        //  </executeXml>

        [ProviderMethod("RestoreDBFromDisk",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Restores a db from a disk file")]
        public void RestoreDBFromDiskExecute(MSXML2.IXMLDOMNode node)
        {
            // Connects to master rather than the database being restored. position is optional;
            // when it is empty no FILE option is sent and the server uses its default backup set
            // in the file.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string filePath     = GetRequiredElementValue(executeData, "filePath");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");
            string position     = GetOptionalElementValue(executeData, "position");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // restore the db from the disk
            RestoreDBFromDisk(name, filePath, position);
        }


        /////////////////////////////////////////////////////////////////////////
        //
        //  grants a login to have access to a database
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <database>ProvTest</database>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>
        [ProviderMethod("GrantDBAccess",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Grants a login access to a database")]
        public void GrantDBAccessExecute(MSXML2.IXMLDOMNode node)
        {
            // Connects to the target database, because sp_GrantDBAccess adds the login as a user
            // of the current database. GrantDBAccess uses the login name as the user name as well.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string database     = GetRequiredElementValue(executeData, "database");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, database, sqlUserName, sqlUserPass);

            // grant the login access to the db
            GrantDBAccess(name);

            // set the rollback elements
            ProviderHelper.SetRollbackData("name", name);
            // RevokeDBAccess later removes the user by this same name. That matches because
            // GrantDBAccess set @name_in_db to the login name.
            ProviderHelper.SetRollbackData("database", database);
            ProviderHelper.SetRollbackData("serverName", serverName);
            ProviderHelper.SetRollbackData("sqlUserName", sqlUserName);
            ProviderHelper.SetRollbackData("sqlUserPass", sqlUserPass);
        }



        /////////////////////////////////////////////////////////////////////////
        //
        //  rolls back a failed request to give access to a db
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <database>ProvTest</database>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("GrantDBAccess",
                        ProviderHandlerType.Rollback,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="rolls back a failed request to give access to a db")]
        public void GrantDBAccessRollback(MSXML2.IXMLDOMNode node)
        {
            // get the rollback elements
            string name         = ProviderHelper.GetRollbackData("name").ToString();
            // Undoes GrantDBAccessExecute by removing the user from the saved database through
            // sp_RevokeDBAccess.
            string database     = ProviderHelper.GetRollbackData("database").ToString();
            string serverName   = ProviderHelper.GetRollbackData("serverName").ToString();
            string sqlUserName  = ProviderHelper.GetRollbackData("sqlUserName").ToString();
            string sqlUserPass  = ProviderHelper.GetRollbackData("sqlUserPass").ToString();

            // build the connection parameters
            BuildConnection(serverName, database, sqlUserName, sqlUserPass);

            // revoke the login's access to the db
            RevokeDBAccess(name);
        }



        /////////////////////////////////////////////////////////////////////////
        //
        //  removes a login's ability to access a database
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <database>ProvTest</database>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("RevokeDBAccess",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="removes a login's ability to access a database")]
        public void RevokeDBAccessExecute(MSXML2.IXMLDOMNode node)
        {
            // name is passed as the user name inside the database. For users added by
            // GrantDBAccess, that is the same as the login name.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string database     = GetRequiredElementValue(executeData, "database");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, database, sqlUserName, sqlUserPass);

            // revoke the login's access to the db
            RevokeDBAccess(name);
        }




        /////////////////////////////////////////////////////////////////////////
        //
        //  changes the login password (as admin)
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <newPassword></newPassword>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("SetPassword",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Sets the password for a SQL user")]
        public void SetPasswordExecute(MSXML2.IXMLDOMNode node)
        {
            // No old password is read. SetPassword calls sp_password without @old, so this relies
            // on the connecting account having the rights to set another login's password without
            // it.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string newPassword  = GetRequiredElementValue(executeData, "newPassword");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // set the password
            SetPassword(name, newPassword);
        }



        /////////////////////////////////////////////////////////////////////////
        //
        //  changes the SQL login password (as the user)
        //  <executeXml xmlns="">
        //      <executeData>
        //          <name></name>
        //          <oldPassword></oldPassword>
        //          <newPassword></newPassword>
        //          <serverName></serverName>
        //          <sqlUserName></sqlUserName>
        //          <sqlUserPass></sqlUserPass>
        //      </executeData>
        //  </executeXml>

        [ProviderMethod("ChangePassword",
                        ProviderHandlerType.Execute,
                        AccessType=ProviderAccessType.ReadWrite,
                        Description="Changes the password for a SQL user")]
        public void ChangePasswordExecute(MSXML2.IXMLDOMNode node)
        {
            // Both the old and the new password are required and non-empty. They are trimmed and
            // sent as @old and @new, and sp_password checks the old one against the login's
            // current password.
            MSXML2.IXMLDOMNode executeData = node.selectSingleNode("/executeXml/executeData");

            string name         = GetRequiredElementValue(executeData, "name");
            string oldPassword  = GetRequiredElementValue(executeData, "oldPassword");
            string newPassword  = GetRequiredElementValue(executeData, "newPassword");
            string serverName   = GetRequiredElementValue(executeData, "serverName");
            string sqlUserName  = GetOptionalElementValue(executeData, "sqlUserName");
            string sqlUserPass  = GetOptionalElementValue(executeData, "sqlUserPass");

            // build the connection parameters
            BuildConnection(serverName, "", sqlUserName, sqlUserPass);

            // change the password
            ChangePassword(name, oldPassword, newPassword);
        }

        #endregion


        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  builds a connection string for connecting to a specific server
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private void BuildConnection(string serverName, string databaseName, string sqlUserName, string sqlUserPass)
		{
            // Replaces the shared databaseConnection with a new, closed connection for the given
            // server. Every handler calls this before its helper, so the last call decides where
            // each later statement goes. Example: ("SRV1", "", "", "") gives Data
            // Source=SRV1;Initial Catalog=master;Integrated Security=True. The builder quotes
            // values, so a password containing ';' stays a single value.
            SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
            connBuilder.DataSource = serverName;

            // An empty database name selects master. The server-level operations here (databases,
            // logins, backup, restore, passwords) pass "", while the database-level ones (users
            // and roles) pass the target database.
            if (databaseName.Length > 0)
            {
                connBuilder.InitialCatalog = databaseName;
            }
            else
            {
                connBuilder.InitialCatalog = "master";
            }

            // A non-empty user name selects SQL authentication with the given password, which may
            // itself be empty. An empty user name switches to integrated security, and the
            // password is then unused.
            if (sqlUserName.Length > 0)
            {
                connBuilder.UserID = sqlUserName;
                connBuilder.Password = sqlUserPass;
            }
            else
            {
                connBuilder.IntegratedSecurity = true;
            }    

            // Only the connection string is set here. RunSQLCommandString, RunSQLQuery and the
            // RunProcedure overloads open this field when they run, and any connection previously
            // held in it is replaced.
            databaseConnection = new SqlConnection();
            databaseConnection.ConnectionString = connBuilder.ConnectionString;
		}


        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  gets the requested element from the incoming xml string
        //  emits an error if it is missing or empty
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private string GetRequiredElementValue(MSXML2.IXMLDOMNode currentRoot, string nodeToGet)
		{
            string nodeResult = "";

            // nodeToGet is an XPath relative to currentRoot, so nested paths such as
            // "dataFile/logicalName" also work. A missing element raises an exception that names
            // the path.
            MSXML2.IXMLDOMNode currentNode = currentRoot.selectSingleNode(nodeToGet);
            if (currentNode == null)
            {
                throw new Exception("The required element '" + nodeToGet + "' is missing");
            }

            // The text includes the element's descendant text and is not trimmed. A value of only
            // spaces therefore has a nonzero length and passes the empty check below.
            nodeResult = currentNode.text.ToString(CultureInfo.CurrentUICulture);

            // An element written as <name/> or <name></name> fails here, so "required" means
            // present and non-empty.
            if (nodeResult.Length == 0)
            {
                throw new Exception("The required element '" + nodeToGet + "' must not be empty");
            }

            return nodeResult;

        }


        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  gets the requested element from the incoming xml string
        //  returns an empty string if it is missing
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private string GetOptionalElementValue(MSXML2.IXMLDOMNode currentRoot, string nodeToGet)
		{
            // A missing element makes selectSingleNode return null, and reading .text then throws
            // the NullReferenceException caught below. A null currentRoot ends the same way. A
            // missing element thus yields "" just like an empty one, and callers cannot tell the
            // two apart.
            string nodeResult = "";

            try
            {
                nodeResult = currentRoot.selectSingleNode(nodeToGet).text.ToString(CultureInfo.CurrentUICulture);
            }
            catch (NullReferenceException)
            {
                nodeResult = "";
            }

            return nodeResult;

        }



        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  updates the specified node by modifying the top-level xml docs
        // (this is tricky ;--)  )
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private void AddOrUpdateNode(MSXML2.IXMLDOMDocument parentDoc, 
                                     MSXML2.IXMLDOMElement currentNode, 
                                     string nodeName, 
                                     string nodeText)
		{
            // Looks up a direct child by name. On repeated calls the existing child is updated
            // rather than duplicated, which is why the second ReadDatabaseFiles pass in a modify
            // request rewrites the same elements that the first pass created.
            MSXML2.IXMLDOMElement childNode = (MSXML2.IXMLDOMElement)currentNode.selectSingleNode(nodeName);

            if (childNode == null)
            {
                // we need to add the node -- it doesn't exist
                childNode = parentDoc.createElement(nodeName);
                // A new element is created through parentDoc, the document that owns currentNode,
                // before it is appended there.
                childNode.text = nodeText;
                currentNode.appendChild(childNode);                
            }
            else
            {
                // just update the node text
                childNode.text = nodeText;
            }
        }





        //<name>master</name>
        //<db_size>2.25 MB</db_size>
        //<owner>sa</owner>
        //<dbid>1</dbid>
        //<created>Feb 22 2002</created>
        //<status>Status=ONLINE, Updateability=READ_WRITE, UserAccess=MULTI_USER, Recovery=SIMPLE, Version=539, Collation=SQL_Latin1_General_CP1_CI_AS, SQLSortOrder=52, SingleUser, autoclose</status>
        //<compatibility_level>80</compatibility_level>

        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  adds a new output node with the given text to the parent element
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private void AddOutputNode(MSXML2.IXMLDOMDocument parentDoc, 
                                   MSXML2.IXMLDOMElement parentElement, 
                                   string nodeName, 
                                   string nodeText)
		{
            // Appends unconditionally, even when a child with that name already exists. The
            // listing loops use it on elements they have just created, unlike AddOrUpdateNode.
            MSXML2.IXMLDOMElement childNode = parentDoc.createElement(nodeName);
            childNode.text = nodeText;
            parentElement.appendChild(childNode);
        }




        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  builds an option string based on whether a value exists
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private string AddToSQLString(string userInput, string sqlName)
		{
            // The two-argument form quotes the value as a string literal. It is used for names and
            // paths such as NAME, NEWNAME and FILENAME.
            return AddToSQLString(userInput, sqlName, true);
        }



        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  builds an option string based on whether a value exists
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
		private string AddToSQLString(string userInput, string sqlName, bool addQuotes)
		{
            // An empty input yields "", so optional settings simply vanish from the statement. A
            // non-empty input starts with ", " because it is always appended after a first option
            // already inside the parentheses, such as FILENAME or NAME.
            if (userInput.Length > 0)
            {
                StringBuilder sb = new StringBuilder(100);
                sb.Append(", ");

                if (addQuotes == true)
                {
                    // Quoted form: ("Data1", "NAME") gives ", NAME='Data1'". A value such as it's
                    // becomes 'it''s' through EscapeLiteral, so it stays inside one literal.
                    sb.AppendFormat("{0}='{1}'", sqlName, EscapeLiteral(userInput));
                }
                else
                {
                    // Unquoted form: ("10MB", "SIZE", false) gives ", SIZE=10MB". A value such as
                    // "10 MB" throws in ValidateOptionValue, so the statement is never run.
                    sb.AppendFormat("{0}={1}", sqlName, ValidateOptionValue(userInput));
                }

                return sb.ToString();
            }

            return "";
        }



        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  wraps a name in brackets so it can be used as a SQL identifier
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
        private string QuoteIdentifier(string identifier)
        {
            // Trims the name, doubles every ']' and wraps it in brackets. Example: " Sales]X "
            // becomes "[Sales]]X]". The trim keeps it consistent with ReadDatabaseFiles, which
            // also looks the name up trimmed.
            return "[" + identifier.Trim().Replace("]", "]]") + "]";
        }



        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  doubles single quotes so the value can be placed inside a SQL string literal
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
        private string EscapeLiteral(string literal)
        {
            // Only doubles single quotes, so the caller must put the result between quotes. Every
            // caller here does so, including the N'...' forms in the backup and restore
            // statements.
            return literal.Replace("'", "''");
        }



        ///////////////////////////////////////////////////////////////////////////////////////////////
        //
        //  makes sure an unquoted option value holds only letters, digits, '%' or '.'
        //
        ///////////////////////////////////////////////////////////////////////////////////////////////
        private string ValidateOptionValue(string optionValue)
        {
            // Char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII. Values
            // such as "10MB", "UNLIMITED" and "10%" pass. A space, '-', ',', ';', a quote or a
            // parenthesis throws. An empty string passes and comes back unchanged, but callers
            // here call this only with non-empty values.
            foreach (char character in optionValue)
            {
                if (!Char.IsLetterOrDigit(character) && character != '%' && character != '.')
                {
                    throw new Exception("The value '" + optionValue + "' is not valid here");
                }
            }

            return optionValue;
        }





        /*
         * Library of functions to call SQL Server stored procedures and queries
         */


        /// <summary>
        ///  Creates a database
        /// </summary>
        private void CreateDatabase(MSXML2.IXMLDOMNode executeData,
                                    string databaseName, 
                                    string dataLogicalName,
                                    string dataFilePath,
                                    string dataFileSize,
                                    string dataFileMaxSize,
                                    string dataFileGrowth,
                                    string logLogicalName,
                                    string logFilePath,
                                    string logFileSize,
                                    string logFileMaxSize,
                                    string logFileGrowth)
        {
            // Example: name "ProvTest", dataFilePath "d:\ProvTest.mdf" and dataFileSize "10MB"
            // build CREATE DATABASE [ProvTest] ON ( FILENAME='d:\ProvTest.mdf', SIZE=10MB) .
            // FILENAME always opens the clause, which is why each added option starts with a
            // comma.
            StringBuilder sb = new StringBuilder(400);

            sb.AppendFormat("CREATE DATABASE {0}", QuoteIdentifier(databaseName));

            // Without a data path no ON clause is written, and the server chooses the primary
            // file's location and settings itself.
            if (dataFilePath.Length > 0)
            {
                sb.AppendFormat(" ON ( FILENAME='{0}'", EscapeLiteral(dataFilePath));
                sb.Append(AddToSQLString(dataLogicalName,  "NAME"));
                sb.Append(AddToSQLString(dataFileSize,     "SIZE",     false));
                sb.Append(AddToSQLString(dataFileMaxSize,  "MAXSIZE",  false));
                sb.Append(AddToSQLString(dataFileGrowth,   "FILEGROWTH",  false));
                sb.Append(") ");
            }

            // The log clause depends only on logFilePath, so it can appear with or without the
            // data file clause.
            if (logFilePath.Length > 0)
            {
                sb.AppendFormat(" LOG ON ( FILENAME='{0}'", EscapeLiteral(logFilePath));
                sb.Append(AddToSQLString(logLogicalName,  "NAME"));
                sb.Append(AddToSQLString(logFileSize,     "SIZE",     false));
                sb.Append(AddToSQLString(logFileMaxSize,  "MAXSIZE",  false));
                sb.Append(AddToSQLString(logFileGrowth,   "FILEGROWTH",  false));
                sb.Append(") ");
            }


            // Runs while connected to master. RunSQLCommandString closes the connection
            // afterwards, and ReadDatabaseFiles opens it again.
            RunSQLCommandString(sb.ToString());

            // Called unconditionally, so the request always comes back with dataFile and logFile
            // filled from the server, whether or not file settings were sent.
            ReadDatabaseFiles(executeData, databaseName);
        }




        /// <summary>
        ///  Modifies an existing database file (log or data)
        /// </summary>
        private void ModifyDatabaseFile(MSXML2.IXMLDOMNode executeData,
                                        string databaseName, 
                                        string logicalName,
                                        string newLogicalName,
                                        string filePath,
                                        string fileSize,
                                        string fileMaxSize,
                                        string fileGrowth)
        {
            // Example: logicalName "ProvTest_Data" and fileMaxSize "100MB" build ALTER DATABASE
            // [ProvTest] MODIFY FILE ( NAME=[ProvTest_Data], MAXSIZE=100MB) . The current name is
            // written as a bracketed identifier, while NEWNAME and FILENAME go in as quoted
            // literals.
            StringBuilder sb = new StringBuilder(400);

            sb.AppendFormat("ALTER DATABASE {0}", QuoteIdentifier(databaseName));

            sb.AppendFormat(" MODIFY FILE ( NAME={0}", QuoteIdentifier(logicalName));
            sb.Append(AddToSQLString(newLogicalName,"NEWNAME"));
            sb.Append(AddToSQLString(filePath,      "FILENAME"));
            sb.Append(AddToSQLString(fileSize,      "SIZE",     false));
            sb.Append(AddToSQLString(fileMaxSize,   "MAXSIZE",  false));
            sb.Append(AddToSQLString(fileGrowth,    "FILEGROWTH",  false));
            sb.Append(") ");

            // The ALTER closes the connection when it finishes. The reread below opens it again,
            // so this order is required.
            RunSQLCommandString(sb.ToString());

            // Refreshes dataFile and logFile in place. In ModifyDatabaseFileExecute, fileNode
            // points at one of these same elements and so ends up holding the changed settings.
            ReadDatabaseFiles(executeData, databaseName);
        }



        /// <summary>
        ///  Writes the database's files, as sp_HelpDB lists them, into the dataFile and logFile of the request
        /// </summary>
        private void ReadDatabaseFiles(MSXML2.IXMLDOMNode executeData, string databaseName)
        {
            // get the current logical dbname for extraction -- bug 245538


            SqlParameter[] spParameterArray;
	        // The name is trimmed to match QuoteIdentifier, which also trims, so that the lookup
	        // finds the database.
	        spParameterArray = new SqlParameter[1];
            // NVarChar(128) matches the length of SQL Server object names.
            spParameterArray[0] = new SqlParameter("@dbname", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = databaseName.Trim();

            // RunProcedure returns with the connection still open. It stays open while rows are
            // read and is closed at the end of this method.
            SqlDataReader dbReader = RunProcedure("sp_HelpDB", spParameterArray);

            // With a database name, sp_HelpDB returns a one-row summary first and then one row per
            // file; NextResult skips the summary. The results of Read are not checked. The first
            // file row is written to dataFile and the next one to logFile, so with more than two
            // files only the first two rows are used.
            dbReader.NextResult();
            dbReader.Read();

            // The output goes into the request's own document. A dataFile element is created when
            // the request sent none, as in a create request with no file settings.
            MSXML2.IXMLDOMDocument  outputData  = executeData.ownerDocument;
            MSXML2.IXMLDOMElement   outputNode  = (MSXML2.IXMLDOMElement)executeData.selectSingleNode("dataFile");

            if (outputNode == null)
            {
                outputNode = outputData.createElement("dataFile");
                executeData.appendChild(outputNode);
            }

            // Every value is trimmed, but sizes keep sp_HelpDB's own text with a unit, such as
            // "1024 KB". That is why the modify handler removes spaces before reusing them.
            AddOrUpdateNode(outputData, outputNode, "logicalName", dbReader["name"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "filePath",    dbReader["filename"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "fileSize",    dbReader["size"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "fileMaxSize", dbReader["maxsize"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "fileGrowth",  dbReader["growth"].ToString().Trim());

            // Moves to the second file row, which is copied into logFile.
            dbReader.Read();

            outputNode  = (MSXML2.IXMLDOMElement)executeData.selectSingleNode("logFile");

            if (outputNode == null)
            {
                outputNode = outputData.createElement("logFile");
                executeData.appendChild(outputNode);
            }
            
            AddOrUpdateNode(outputData, outputNode, "logicalName", dbReader["name"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "filePath",    dbReader["filename"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "fileSize",    dbReader["size"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "fileMaxSize", dbReader["maxsize"].ToString().Trim());
            AddOrUpdateNode(outputData, outputNode, "fileGrowth",  dbReader["growth"].ToString().Trim());

            // Closing here releases the connection the reader was using. This must happen before
            // the next helper calls Open on the same field.
            databaseConnection.Close();
        }



        /// <summary>
        ///  Deletes a database
        /// </summary>
        private void DeleteDatabase(string databaseName)
        {
            // SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects other sessions and rolls back their
            // open transactions, so they cannot block the DROP that follows. The two statements
            // run as separate calls, each opening and closing the connection. If the DROP fails,
            // the database stays in single-user mode.
            string sqlString = "ALTER DATABASE " + QuoteIdentifier(databaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE";
            RunSQLCommandString(sqlString);

            sqlString = "DROP DATABASE " + QuoteIdentifier(databaseName);
            RunSQLCommandString(sqlString);
        }



        /// <summary>
        /// Lists all databases on a specified server along with their basic information
        /// This routine lies slightly about the xml produced.  It returns more properties than
        /// the xml schema defines, but who cares? -- NOT ME
        /// </summary>
        private void ListAllDatabases(MSXML2.IXMLDOMNode executeData)
        {
            string procedureName    = "sp_HelpDB";

            // With an empty parameter array, sp_HelpDB returns one row per database on the server.
            // The reader keeps the connection open until the Close at the end.
            SqlDataReader currentDatabase = RunProcedure(procedureName, new SqlParameter[0]);

            MSXML2.IXMLDOMDocument  outputDoc   = executeData.ownerDocument;
            // A new databases element is created on every call, so listing twice into the same
            // executeData leaves two lists.
            MSXML2.IXMLDOMElement   outputList  = outputDoc.createElement("databases");

            // add the outputList to the doc
            executeData.appendChild(outputList);

            // Loops until Read returns false. A server with no rows yields an empty databases
            // element, and each column value is trimmed text.
            while (currentDatabase.Read() == true)
            {
                MSXML2.IXMLDOMElement singleDB = outputDoc.createElement("database");

                AddOutputNode(outputDoc, singleDB, "name",          currentDatabase["name"].ToString().Trim());
                AddOutputNode(outputDoc, singleDB, "db_size",       currentDatabase["db_size"].ToString().Trim());
                AddOutputNode(outputDoc, singleDB, "owner",         currentDatabase["owner"].ToString().Trim());
                AddOutputNode(outputDoc, singleDB, "dbid",          currentDatabase["dbid"].ToString().Trim());
                AddOutputNode(outputDoc, singleDB, "created",       currentDatabase["created"].ToString().Trim());
                AddOutputNode(outputDoc, singleDB, "status",        currentDatabase["status"].ToString().Trim());
                AddOutputNode(outputDoc, singleDB, "compatibility_level", currentDatabase["compatibility_level"].ToString().Trim());

                // Rows are appended in the order sp_HelpDB returns them.
                outputList.appendChild(singleDB);
            }

            databaseConnection.Close();
        }



        /// <summary>
        ///  Adds a SQL user account
        /// </summary>
        private void AddLogin(string userName, string userPassword)
        {
            // Both values are trimmed and sent as NVarChar(128) parameters, so login names and
            // passwords never become part of the command text.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[2];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@passwd", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();
            spParameterArray[1].Value = userPassword.Trim();

            int rowsAffected = 0;
            // RunProcedure opens, executes and closes the connection. An error raised by the
            // procedure surfaces as an exception here and stops the handler before it stores
            // rollback data.
            int returnValue = RunProcedure("sp_AddLogin", spParameterArray, out rowsAffected);
        }


        /// <summary>
        ///  Adds a SQL user account with an option default database
        /// </summary>
        private void AddLogin(string userName, string userPassword, string defaultDB)
        {
            // Same as the two-argument form, plus @defdb, which sets the login's default database
            // to the trimmed defaultDB.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[3];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@passwd", SqlDbType.NVarChar, 128);
            spParameterArray[2] = new SqlParameter("@defdb", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();
            spParameterArray[1].Value = userPassword.Trim();
            spParameterArray[2].Value = defaultDB.Trim();

            int rowsAffected = 0;
            int  returnValue = RunProcedure("sp_AddLogin", spParameterArray, out rowsAffected);
        }




        /// <summary>
        ///  Adds a NT user account for SQL access
        /// </summary>
        private void GrantLogin(string userName)
        {
            // Passes the trimmed Windows account name as the only parameter of sp_GrantLogin.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[1];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_GrantLogin", spParameterArray, out rowsAffected);
        }




        /// <summary>
        ///  Removes a SQL user account
        /// </summary>
        private void DropLogin(string userName)
        {
            // Passes the trimmed login name to sp_DropLogin. Both DropLoginExecute and
            // AddLoginRollback use this helper.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[1];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_DropLogin", spParameterArray, out rowsAffected);
        }


        /// <summary>
        ///  Removes a NT user account's SQL access
        /// </summary>
        private void RevokeLogin(string userName)
        {
            // Passes the trimmed account name to sp_RevokeLogin. Both RevokeLoginExecute and
            // GrantLoginRollback use this helper.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[1];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_RevokeLogin", spParameterArray, out rowsAffected);
        }



        /// <summary>
        ///  Grants a SQL login to access a SQL db
        /// </summary>
        private void GrantDBAccess(string userName)
        {
            // The same trimmed name fills both @loginame and @name_in_db, so the database user
            // always gets the login's name. RevokeDBAccess relies on that when it removes the
            // user.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[2];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@name_in_db", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();
            spParameterArray[1].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_GrantDBAccess", spParameterArray, out rowsAffected);
        }




        /// <summary>
        ///  Revokes a user's access to a SQL db
        /// </summary>
        private void RevokeDBAccess(string userName)
        {
            // Only @name_in_db is sent, since sp_RevokeDBAccess removes a user of the current
            // database by user name.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[1];
            spParameterArray[0] = new SqlParameter("@name_in_db", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_RevokeDBAccess", spParameterArray, out rowsAffected);
        }






        /// <summary>
        ///  Sets a password for a SQL account (set by admin user?)
        /// </summary>
        private void SetPassword(string userName, string newPassword)
        {
            // Leaves @old out, so sp_password sets the new password without checking the current
            // one.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[2];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@new", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();
            spParameterArray[1].Value = newPassword.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_password", spParameterArray, out rowsAffected);
        }




        /// <summary>
        ///  Changes the password for a user account (asserts old, set new)
        /// </summary>
        private void ChangePassword(string userName, string oldPassword, string newPassword)
        {
            // Sends @old as well, so sp_password succeeds only when it matches the login's current
            // password. Both passwords are trimmed first.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[3];
            spParameterArray[0] = new SqlParameter("@loginame", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@old", SqlDbType.NVarChar, 128);
            spParameterArray[2] = new SqlParameter("@new", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = userName.Trim();
            spParameterArray[1].Value = oldPassword.Trim();
            spParameterArray[2].Value = newPassword.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_password", spParameterArray, out rowsAffected);
        }




        /// <summary>
        ///  Adds a SQL user to a role
        /// </summary>
        private void AddUserToRole(string userName, string role)
        {
            // The parameters are bound by name because the command type is StoredProcedure, so
            // putting @rolename before @membername in the array does not matter to the procedure.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[2];
            spParameterArray[0] = new SqlParameter("@rolename", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@membername", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = role.Trim();
            spParameterArray[1].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_addrolemember", spParameterArray, out rowsAffected);
        }


        /// <summary>
        ///  Removes a SQL user from a role
        /// </summary>
        private void RemoveUserFromRole(string userName, string role)
        {
            // Mirrors AddUserToRole with sp_droprolemember, on the database chosen by the
            // handler's BuildConnection call.
            SqlParameter[] spParameterArray;
	        spParameterArray = new SqlParameter[2];
            spParameterArray[0] = new SqlParameter("@rolename", SqlDbType.NVarChar, 128);
            spParameterArray[1] = new SqlParameter("@membername", SqlDbType.NVarChar, 128);
            spParameterArray[0].Value = role.Trim();
            spParameterArray[1].Value = userName.Trim();

            int rowsAffected = 0;
            int returnValue = RunProcedure("sp_droprolemember", spParameterArray, out rowsAffected);
        }






        /// <summary>
        /// Backs a database up to a disk file
        /// </summary>
        private void BackupDBToDisk(string databaseName, string filePath, string description, bool overwrite)
        {
            // Example: BACKUP DATABASE [ProvTest] TO DISK = N'd:\ProvTest.bak' WITH DESCRIPTION =
            // N'A test backup', INIT. The comma after the description is always written because
            // one of the two options always follows.
            StringBuilder sb = new StringBuilder(400);

            sb.AppendFormat("BACKUP DATABASE {0} ", QuoteIdentifier(databaseName));
            sb.AppendFormat("TO DISK = N'{0}' ", EscapeLiteral(filePath));
            sb.AppendFormat("WITH DESCRIPTION = N'{0}', ", EscapeLiteral(description));

            // INIT overwrites the backup sets already in the file. NOINIT appends a new set, which
            // gets the next position number; ListBackupInformation reports that number and
            // RestoreDBFromDisk accepts it.
            if (overwrite == true)
            {
                sb.Append("INIT");
            }
            else
            {
                sb.Append("NOINIT");
            }

            RunSQLCommandString(sb.ToString());
        }








        //<backupName>Full Backup</backupName>
        //<backupDescription>Microsoft Data Access Components\d:\ProvTest.bak</backupDescription>
        //<backupType>1</backupType>
        //<expirationDate></expirationDate>
        //<compressed>0</compressed>
        //<position>1</position>
        //<deviceType>2</deviceType>
        //<userName></userName>
        //<serverName></serverName>
        //<databaseName>ProvTest</databaseName>
        //<databaseVersion>539</databaseVersion>
        //<databaseCreationDate>Jul 18 2002 7:56AM</databaseCreationDate>
        //<backupSize>571392</backupSize>
        //<firstLsn>38000000024400062</firstLsn>
        //<lastLsn>38000000062600001</lastLsn>
        //<checkpointLsn>38000000023900001</checkpointLsn>
        //<differentialBaseLsn></differentialBaseLsn>
        //<backupStartDate>Jul 18 2002 7:58AM</backupStartDate>
        //<backupFinishDate>Jul 18 2002 7:58AM</backupFinishDate>
        //<sortOrder>52</sortOrder>
        //<codePage>0</codePage>
        //<unicodeLocaleId>1033</unicodeLocaleId>
        //<unicodeComparisonStyle>1</unicodeComparisonStyle>
        //<compatibilityLevel>80</compatibilityLevel>
        //<softwareVendorId>4608</softwareVendorId>
        //<softwareVersionMajor>8</softwareVersionMajor>
        //<softwareVersionMinor>0</softwareVersionMinor>
        //<softwareVersionBuild>194</softwareVersionBuild>
        //<machineName></machineName>
        //<flags>512</flags>
        //<bindingId>15314783-A763-41E1-A36</bindingId>
        //<recoveryForkId>00A693B6-8FC1-4026-9D3</recoveryForkId>
        //<collation>SQL_Latin1_General_CP1_CI_AS</collation>


        /// <summary>
        /// Lists the backup header information in a SQL Server backup file
        /// This routine lies slightly about the xml produced.  It returns more properties than
        /// the xml schema defines, but who cares? -- 
        /// </summary>
        private void ListBackupInformation(MSXML2.IXMLDOMNode executeData, string filePath)
        {
            // RESTORE HEADERONLY is run as a text query and returns one row per backup set in the
            // file. The connection stays open until the Close at the end.
            SqlDataReader backupInformation = RunSQLQuery("RESTORE HEADERONLY FROM DISK = N'" + EscapeLiteral(filePath) + "'");

            MSXML2.IXMLDOMDocument  outputDoc   = executeData.ownerDocument;
            MSXML2.IXMLDOMElement   outputList  = outputDoc.createElement("backups");

            // add the outputList to the doc
            executeData.appendChild(outputList);

            while (backupInformation.Read() == true)
            {
                MSXML2.IXMLDOMElement singleBackup = outputDoc.createElement("backup");

                // Columns are read by name. A column missing from the server's result would make
                // the reader's indexer throw, and the request would then get no further rows.
                AddOutputNode(outputDoc, singleBackup, "backupName",         backupInformation["backupName"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "backupDescription",  backupInformation["backupDescription"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "backupType",         backupInformation["backupType"].ToString().Trim());
                // Null columns such as an absent expiration date are DBNull, whose ToString gives
                // "", so they come out as empty elements.
                AddOutputNode(outputDoc, singleBackup, "expirationDate",     backupInformation["expirationDate"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "compressed",         backupInformation["compressed"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "position",           backupInformation["position"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "deviceType",         backupInformation["deviceType"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "userName",           backupInformation["userName"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "serverName",         backupInformation["serverName"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "databaseName",       backupInformation["databaseName"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "databaseVersion",    backupInformation["databaseVersion"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "databaseCreationDate",   backupInformation["databaseCreationDate"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "backupSize",         backupInformation["backupSize"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "firstLsn",           backupInformation["firstLsn"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "checkpointLsn",      backupInformation["checkpointLsn"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "differentialBaseLsn",    backupInformation["differentialBaseLsn"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "backupStartDate",    backupInformation["backupStartDate"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "backupFinishDate",   backupInformation["backupFinishDate"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "sortOrder",          backupInformation["sortOrder"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "codePage",           backupInformation["codePage"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "unicodeLocaleId",    backupInformation["unicodeLocaleId"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "unicodeComparisonStyle", backupInformation["unicodeComparisonStyle"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "compatibilityLevel", backupInformation["compatibilityLevel"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "softwareVendorId",   backupInformation["softwareVendorId"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "softwareVersionMajor",   backupInformation["softwareVersionMajor"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "softwareVersionMinor",   backupInformation["softwareVersionMinor"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "softwareVersionBuild",   backupInformation["softwareVersionBuild"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "machineName",        backupInformation["machineName"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "flags",              backupInformation["flags"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "bindingId",          backupInformation["bindingId"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "recoveryForkId",     backupInformation["recoveryForkId"].ToString().Trim());
                AddOutputNode(outputDoc, singleBackup, "collation",          backupInformation["collation"].ToString().Trim());

                // Each backup element is appended only after all of its fields are filled, in the
                // order the server lists the sets.
                outputList.appendChild(singleBackup);
            }

            databaseConnection.Close();
        }

        /// <summary>
        /// Restores a database from a disk file
        /// </summary>
        private void RestoreDBFromDisk(string databaseName, string filePath, string position)
        {
            // Example: name "ProvTest", filePath "d:\ProvTest.bak" and position "2" build RESTORE
            // DATABASE [ProvTest] FROM DISK = N'd:\ProvTest.bak' WITH FILE = 2. The position must
            // pass ValidateOptionValue, so "2;" or "2 " throws before anything runs.
            StringBuilder sb = new StringBuilder(400);

            sb.AppendFormat("RESTORE DATABASE {0} ", QuoteIdentifier(databaseName));
            sb.AppendFormat("FROM DISK = N'{0}' ", EscapeLiteral(filePath));

            if (position.Length > 0)
            {
                sb.AppendFormat("WITH FILE = {0}", ValidateOptionValue(position));
            }

            RunSQLCommandString(sb.ToString());
        }



        /// <summary>
        /// Generic function to run a commandstring that does not return results -- excellent for db admin tasks
        /// </summary>
        private int RunSQLCommandString(string commandString)
        {
            // Open throws if the connection is already open, so each helper pairs its Open with a
            // Close. The finally block closes the connection even when the statement fails.
            databaseConnection.Open();

            int rowsAffected;

            try
            {
                SqlCommand dbCommand    = new SqlCommand(commandString, databaseConnection);
                dbCommand.CommandType   = CommandType.Text;
                // For DDL, backup and restore statements this count is -1 rather than a row count,
                // since ExecuteNonQuery reports rows only for insert, update and delete.
                rowsAffected            = dbCommand.ExecuteNonQuery();
            }
            finally
            {
                databaseConnection.Close();
            }

            return rowsAffected;
        }


        /// <summary>
        /// Generic function to run a commandstring that returns results
        /// </summary>
        private SqlDataReader RunSQLQuery(string commandString)
        {
            // On success the connection is left open for the returned reader, and the caller must
            // close databaseConnection once it has read the rows.
            databaseConnection.Open();

            SqlDataReader queryResults;

            SqlCommand dbCommand    = new SqlCommand(commandString, databaseConnection);
            dbCommand.CommandType   = CommandType.Text;
            try
            {
                queryResults            = dbCommand.ExecuteReader();
            }
            catch
            {
                // no reader holds the connection when the command fails
                databaseConnection.Close();
                // The connection has already been closed above, so the next Open on this field can
                // succeed. The original exception is rethrown unchanged.
                throw;
            }

            return queryResults;
        }


        /// <summary>
        /// Build in an integer return value on the initial command argument
        /// </summary>
        private SqlCommand BuildIntCommand(string storedProcedureName, IDataParameter[] parameterArray)
        {
            SqlCommand command = BuildQueryCommand(storedProcedureName, parameterArray);

            // Adds a parameter that receives the procedure's RETURN code after execution. Its name
            // must stay "ReturnValue", because RunProcedure reads it back by that exact name.
            command.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));
            return command;
        }

        /// <summary>
        /// Build a command -- joins in the parameters
        /// </summary>
        private SqlCommand BuildQueryCommand(string storedProcedureName, IDataParameter[] parameterArray)
        {
            // The command uses the shared connection, so it must run between that connection's
            // Open and Close. The foreach casts each IDataParameter to SqlParameter, so any other
            // implementation throws InvalidCastException here.
            SqlCommand command          = new SqlCommand(storedProcedureName, databaseConnection);
            command.CommandType         = CommandType.StoredProcedure;

            foreach (SqlParameter parameter in parameterArray)
            {
                command.Parameters.Add(parameter);
            }

            return command;
        }



        /// <summary>
        /// runs a sql procedure that returns a number (to get rows effected)
        /// </summary>
        private int RunProcedure(string storedProcedureName, IDataParameter[] parameterArray, out int rowsAffected)
        {
            // Opens the connection that BuildConnection prepared. The finally block below closes
            // it whether or not the procedure succeeds.
            databaseConnection.Open();

            int iResult;

            try
            {
	            SqlCommand dbCommand    = BuildIntCommand(storedProcedureName, parameterArray);
	            // rowsAffected comes from ExecuteNonQuery. The ReturnValue parameter is filled
	            // only once the call has completed, so it is read afterwards.
	            rowsAffected            = dbCommand.ExecuteNonQuery();
	            // Unboxes the procedure's integer RETURN code from the parameter added by
	            // BuildIntCommand.
	            iResult                 = (int) dbCommand.Parameters["ReturnValue"].Value;
            }
            finally
            {
	            databaseConnection.Close();
            }

	        return iResult;
        }


        /// <summary>
        /// Builds a set of rows off a select sp -- use sparingly, you should use _spHelpDB
        /// This procedure gets a DataReader we can bind to and process.
        /// </summary>
        private SqlDataReader RunProcedure(string storedProcedureName, IDataParameter[] parameterArray)
        {
            // Unlike the other overload, this one adds no return-value parameter and leaves the
            // connection open for the reader. ReadDatabaseFiles and ListAllDatabases close it
            // themselves after reading.
            databaseConnection.Open();

            SqlDataReader dataReader;
	        SqlCommand dbCommand    = BuildQueryCommand(storedProcedureName, parameterArray);
		    dbCommand.CommandType   = CommandType.StoredProcedure;
            try
            {
                dataReader              = dbCommand.ExecuteReader();
            }
            catch
            {
                // no reader holds the connection when the command fails
                databaseConnection.Close();
                // The connection is closed before rethrowing, so a failed call leaves the field
                // ready for the next Open.
                throw;
            }

            return dataReader;
        }

	}


}
