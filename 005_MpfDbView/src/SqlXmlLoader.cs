/*
 * Runs SQL against SQL Server and hands results to a SqlXmlLoaderEventHandler, either
 * synchronously or on one background worker at a time. Queries are read through SqlXmlReader,
 * which streams the rows of a FOR XML result as one text wrapped in a ROOT element so XmlDocument
 * can load it; commands go through ExecuteNonQuery. StartQuery and StartCommand claim the single
 * in-progress flag under a lock, copy their arguments into shared fields and start a thread. That
 * thread reads those fields, reports start, error and completion to the handler from the worker
 * thread, and clears the flag. The most recent reader and command are kept so CancelExecution can
 * stop the server work and wait for the worker.
 */
using System;
using System.Threading;
using System.Xml;
using System.IO;
using System.Data.SqlClient;

namespace MpfDbView
{
    public class SqlXmlLoader
    {
        #region Internal SqlXmlReader class
        /// <summary>
        /// Presents a query's result set as a character stream: the opening root tag, then the
        /// first column of each row in order, then the closing root tag. SQL Server returns FOR XML
        /// output split over several rows of one column, so concatenating the rows rebuilds the
        /// XML. Open must be called before reading.
        /// </summary>
        private class SqlXmlReader : TextReader
        {
            public SqlXmlReader(string strQuery, string strConnectionString)
            {
                _sqlConnection = new SqlConnection(strConnectionString);
                _sqlCommand = new SqlCommand(strQuery, _sqlConnection);
            }

            /// <summary>
            /// Cancels the running command, ignoring any error, and sets stage and position past
            /// every buffer so the next Read returns -1 and the XML load ends.
            /// </summary>
            public void Cancel()
            {
                if (_sqlCommand != null)
                {
                    try { _sqlCommand.Cancel(); }
                    catch (Exception) { }
                }
                _iStage = int.MaxValue;
                _iPosition = int.MaxValue;
            }

            /// <summary>
            /// Executes the query and primes the buffer with the opening root tag at stage 0.
            /// </summary>
            public void Open()
            {
                _sqlConnection.Open();
                _reader = _sqlCommand.ExecuteReader();
                _iPosition = 0;
                _iStage = 0;
                _strBuffer = strOpenRoot;
            }

            /// <summary>
            /// Closes the data reader before the connection and swallows errors from both, so Close
            /// can be called after a failure or a cancel.
            /// </summary>
            public override void Close()
            {
                try
                {
                    if (_reader != null && !_reader.IsClosed)
                        _reader.Close();
                }
                catch (Exception)
                {
                }
                
                try
                {
                    _sqlConnection.Close();
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Returns the next buffered character. When the buffer is used up, stage 0 or 1 loads
            /// the next row's first column, or the closing root tag once the rows run out, and
            /// calls itself to return that buffer's first character. After the closing tag the
            /// stage is 2, and from then on -1 marks the end. An empty row string simply leads to
            /// one more recursive call for the following row.
            /// </summary>
            public override int Read()
            {
                if (_iPosition < _strBuffer.Length)
                    return _strBuffer[_iPosition++];

                switch (_iStage)
                {
                    // Stage 0 differs from stage 1 only in moving to stage 1 first; with no rows
                    // at all it moves straight to 2, and the stream is just <ROOT></ROOT>.
                    case 0:
                        _iStage++;
                        if (_reader.Read())
                        {
                            System.Data.SqlTypes.SqlString strData = _reader.GetSqlString(0);
                            _strBuffer = strData.Value;
                            _iPosition = 0;
                        }
                        else
                        {
                            _iStage++;
                            _strBuffer = strCloseRoot;
                            _iPosition = 0;
                        }
                        return Read();
                    case 1:
                        if (_reader.Read())
                        {
                            System.Data.SqlTypes.SqlString strData = _reader.GetSqlString(0);
                            _strBuffer = strData.Value;
                            _iPosition = 0;
                        }
                        else
                        {
                            _iStage++;
                            _strBuffer = strCloseRoot;
                            _iPosition = 0;
                        }
                        return Read();

                }
                return -1;
            }

            /// <summary>
            /// Fills at most count characters starting at index, never past the end of the array,
            /// and returns how many were written; 0 means the stream has ended.
            /// </summary>
            public override int Read(char[] buffer, int index, int count)
            {
                int n = Math.Min(index + count, buffer.Length);
                int i = index;
                for (; i < n; i++)
                {
                    int c = Read();
                    if (c < 0) break;
                    buffer[i] = (char) c;
                }
                return i - index;
            }

            #region Attributes
            private const string strOpenRoot = "<ROOT>";
            private const string strCloseRoot = "</ROOT>";
            private SqlConnection _sqlConnection;
            private SqlCommand _sqlCommand;
            private SqlDataReader _reader;
            private string _strBuffer;
            private int _iPosition, _iStage;
            #endregion
        }
        #endregion

        #region Ctor
        /// <summary>
        /// The handler receives every status and completion call; the application name goes into
        /// each connection string.
        /// </summary>
        public SqlXmlLoader(SqlXmlLoaderEventHandler handler, string strApplicationName)
        {
            _handler = handler;
            _strApplicationName = strApplicationName;
            _bInProgress = false;
        }
        #endregion
        #region ExecuteCommand method
        /// <summary>
        /// Runs one non-query statement on a new connection and returns the affected row count. The
        /// command is stored in _sqlCommand before it runs so CancelExecution can cancel it. The
        /// connection is closed whatever happens, and any error from opening or executing reaches
        /// the caller after that.
        /// </summary>
        public int ExecuteCommand(string strCommand, string strServer, string strDatabase, string strUser, string strPassword)
        {
            SqlConnection sqlConnection = new SqlConnection(connectionString(strServer, strDatabase, strUser, strPassword));
            SqlCommand sqlCommand = _sqlCommand = new SqlCommand(strCommand, sqlConnection);
            int iRecs = 0;
            try
            {
                _handler.ShowStatus("Connecting to server: " + strServer + ", database: " + strDatabase);
                sqlConnection.Open();
                _handler.ShowStatus("Executing query");
                iRecs = sqlCommand.ExecuteNonQuery();
                _handler.ShowStatus("Command Complete. Closing Connection.");
            }
            finally
            {
                try
                {
                    sqlConnection.Close();
                }
                catch (Exception)
                {
                }
            }
            _handler.ShowStatus("Command done. Affected " + iRecs.ToString() + " records");
            return iRecs;    
        }
            #endregion            
		#region ExecuteQuery method
		/// <summary>
		/// Loads the whole FOR XML result into a new document through SqlXmlReader, which is stored
		/// in _reader for CancelExecution. The reader and its connection are closed in every case,
		/// and errors propagate to the caller. The record count in the final status is the number
		/// of top-level elements under ROOT.
		/// </summary>
		public XmlDocument ExecuteQuery(string strQuery, string strServer, string strDatabase, string strUser, string strPassword)
		{
		    SqlXmlReader reader = null;
			XmlDocument xmlResult = null;
			try
			{
                reader = _reader = new SqlXmlReader(strQuery, connectionString(strServer, strDatabase, strUser, strPassword));
                _handler.ShowStatus("Connecting to server: " + strServer + ", database: " + strDatabase);
				reader.Open();
                _handler.ShowStatus("Retrieving records from database");

				xmlResult = new XmlDocument();
				xmlResult.Load(reader);
                _handler.ShowStatus("Command Complete. Closing Connection.");
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
                    reader = null;
				}
			}
            _handler.ShowStatus("Query done. Retrieved " + xmlResult.DocumentElement.ChildNodes.Count.ToString() + " records");
            return xmlResult;
		}
        #endregion
        #region Simultaneous execution control
        /// <summary>
        /// Checks and sets the in-progress flag under the lock so two callers cannot both start a
        /// worker; it returns false without doing anything when one is already running. The
        /// arguments are copied to the shared fields before the thread starts, and runQuery reads
        /// them from there.
        /// </summary>
        public bool StartQuery(string strQuery, string strServer, string strDatabase, string strUser, string strPassword)
        {
            int iState = 0; // -1 -- already in progress, 1 -- thread started
            lock (this)
            {
                if (!_bInProgress)
                {
                    _bInProgress = true;
                    iState = 1;
                }
                else
                    iState = -1;
            }
            if (iState > 0)
            {
                _strCurrentQuery = strQuery;
                _strCurrentServer = strServer;
                _strCurrentDatabase = strDatabase;
                _strCurrentUser = strUser;
                _strCurrentPassword = strPassword;
                _thread = new Thread(new ThreadStart(runQuery));
                _thread.Name = "SqlXmlLoader.StartQuery";
                _thread.Start();
            }
            return iState > 0;
        }

        /// <summary>
        /// Same as StartQuery, but the worker runs runCommand.
        /// </summary>
        public bool StartCommand(string strCommand, string strServer, string strDatabase, string strUser, string strPassword)
        {
            int iState = 0; // -1 -- already in progress, 1 -- thread started
            lock (this)
            {
                if (!_bInProgress)
                {
                    _bInProgress = true;
                    iState = 1;
                }
                else
                    iState = -1;
            }
            if (iState > 0)
            {
                _strCurrentQuery = strCommand;
                _strCurrentServer = strServer;
                _strCurrentDatabase = strDatabase;
                _strCurrentUser = strUser;
                _strCurrentPassword = strPassword;
                _thread = new Thread(new ThreadStart(runCommand));
                _thread.Name = "SqlXmlLoader.StartCommand";
                _thread.Start();
            }
            return iState > 0;
        }

        /// <summary>
        /// Aborts the worker, cancels the reader and command it may be blocked on, and waits for
        /// the thread to end. The flag is cleared afterwards in every case, even when nothing was
        /// running.
        /// </summary>
        public void CancelExecution()
        {
            if (_bInProgress)
            {
                _thread.Abort();
                // The abort waits for a statement running on the server; cancelling it ends the
                // wait, and the worker is done before another one may start.
                if (_reader != null) _reader.Cancel();
                if (_sqlCommand != null)
                    try { _sqlCommand.Cancel(); }
                    catch (Exception) { }
                _thread.Join();
            }
            _bInProgress = false;
        }

        public bool InProgress { get { return _bInProgress; } }
        #endregion

        #region Private
        /// <summary>
        /// Runs on the worker thread, so every handler call here is made from that thread. An error
        /// is reported and leaves the result null, so OnQueryComplete is skipped. The flag is
        /// cleared before OnQueryComplete, so the handler may start another query from inside that
        /// callback.
        /// </summary>
        private void runQuery()
        {
            _handler.OnQueryStart();
            XmlDocument xmlQuery = null;
            try
            {
                xmlQuery = ExecuteQuery(_strCurrentQuery, _strCurrentServer, _strCurrentDatabase, _strCurrentUser,
                    _strCurrentPassword);
            }
            catch (Exception e)
            {
                _handler.OnQueryError(e);
                _handler.ShowStatus("Query not completed due to errors");
            }
            lock (this)
            {
                _bInProgress = false;
            }
            if (xmlQuery != null)
                _handler.OnQueryComplete(xmlQuery);
        }

        /// <summary>
        /// Command counterpart of runQuery; -1 marks that no count was obtained, and completion is
        /// reported only for a count of zero or more.
        /// </summary>
        private void runCommand()
        {
            _handler.OnCommandStart();
            int iCommandsAffected = -1;
            try
            {
                iCommandsAffected = ExecuteCommand(_strCurrentQuery, _strCurrentServer, _strCurrentDatabase,
                    _strCurrentUser, _strCurrentPassword);
            }
            catch (Exception e)
            {
                _handler.OnCommandError(e);
                _handler.ShowStatus("Command not completed due to errors");
            }
            lock (this)
            {
                _bInProgress = false;
            }
            if (iCommandsAffected >= 0)
                _handler.OnCommandComplete(iCommandsAffected);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// An empty user selects integrated Windows authentication; any other user, null included,
        /// is sent as a SQL login with the given password. A null server, database or application
        /// name becomes an empty string.
        /// </summary>
        private string connectionString(string strServer, string strDatabase, string strUser, string strPassword)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.ApplicationName = _strApplicationName ?? "";
            builder.DataSource = strServer ?? "";
            builder.InitialCatalog = strDatabase ?? "";
            builder.IntegratedSecurity = strUser == "";
            if (strUser != "")
            {
                builder.UserID = strUser ?? "";
                builder.Password = strPassword ?? "";
            }
            return builder.ConnectionString;
        }
        #endregion

        #region Attributes
        private SqlXmlLoaderEventHandler _handler;
        private string _strApplicationName;
        /// <summary>
        /// Volatile because the worker thread sets it while InProgress and CancelExecution read it
        /// without the lock.
        /// </summary>
        private volatile bool _bInProgress;
        private string
            _strCurrentQuery,
            _strCurrentServer,
            _strCurrentDatabase,
            _strCurrentUser,
            _strCurrentPassword;
        private Thread _thread;
        private SqlXmlReader _reader;
        private SqlCommand _sqlCommand;
        #endregion
    }
}
