/*
 * Builds the SQL text the viewer sends for Batch Manager and transaction log data, and reshapes
 * one kind of result. The filter and column descriptions are read from files named in Settings on
 * every access. BatchManagerQuery turns a filter document, as produced by the Filter control, into
 * one FOR XML select over BM_Batches and BM_Actions, with string and date conditions rendered by
 * the helpers at the end. NormalizeBatches then merges the batch elements of its XML result. The
 * delete and execute builders take comma separated id lists, and LoadTranServerList runs its query
 * through an SqlXmlLoader directly.
 */
using System;
using System.Xml;
using System.Data.Odbc;
using System.Windows.Forms;

namespace MpfDbView
{
	/// <summary>
	/// Holds only static members; the private constructor keeps it from being instantiated.
	/// </summary>
	public class MpfQuery
	{
        #region Static queries caching
        private MpfQuery() {}
        static public XmlDocument xmlCurrentBMFilter;
        static public XmlDocument xmlCurrentBMResult;
        #endregion
        #region Batch Manager data
        /// <summary>
        /// Loads a new document from Settings.BMFilterPath on each read; a load failure is shown in
        /// a message box with the full exception text and then rethrown to the caller.
        /// </summary>
        static public XmlDocument BatchManagerFilterDescription
        {
            get
            {
               XmlDocument xmlFilter = new XmlDocument();
                try
                {
                    xmlFilter.Load(Settings.BMFilterPath);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                    throw e;
                }
                return xmlFilter;
            }
        }

        /// <summary>
        /// Same pattern for the column description read from Settings.BMColumnsPath.
        /// </summary>
        static public XmlDocument BatchManagerColumnDescription
        {
            get
            {
                XmlDocument xmlColumns = new XmlDocument();
                try
                {
                    xmlColumns.Load(Settings.BMColumnsPath);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                    throw e;
                }
                return xmlColumns;
            }
        }
        #endregion
        #region TranLogServer data

        /// <summary>
        /// Returns one server.database name per active TranLogServer row, sorted by server name;
        /// for example ServerName SRV1 with LogDBName LOGDB gives SRV1.LOGDB. A query error is
        /// shown to the user and gives null, and an empty result also gives null rather than an
        /// empty array, so callers must test for null.
        /// </summary>
        static public string[] LoadTranServerList(SqlXmlLoader loader, 
            string strServer, string strDatabase, string strUser, string strPassword)
        {
            string strQuery = "select ServerName+'."+
                "'+LogDBName server from TranLogServer where Active=1 order by ServerName for xml auto,elements";
            XmlDocument xmlQueryResult = null;
            try
            {
                xmlQueryResult = loader.ExecuteQuery(strQuery, strServer, strDatabase, strUser, strPassword);
            }
            catch (Exception e)
            {
                MessageBox.Show(Form.ActiveForm, e.ToString(), "Load Transaction Server List",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return null;
            }
            // Each child of the loader's root is one row element produced by FOR XML
            // AUTO,ELEMENTS.
            XmlNodeList xmlResults = xmlQueryResult.DocumentElement.ChildNodes;
            int n = xmlResults.Count;
            if (n > 0)
            {
                string[]
                    as_strServer = new string[n];
                for (int i = 0; i < n; i++)
                    as_strServer[i] = Store.nodeString(xmlResults[i], ".", "(local).MPFTranLogData");
                return as_strServer;
            }
            return null;
        }
        #endregion

        #region Batch Manager queries
        /// <summary>
        /// Translates each non-empty child of the filter root into a condition chosen by element
        /// name; names with no case are ignored. Conditions on batch columns go straight into the
        /// where clause, while conditions on action columns are collected into an exists subquery
        /// over a second BM_Actions alias, so a matching batch is returned with all of its actions,
        /// not only the ones that matched. Numeric columns append the element text as it stands, so
        /// it must already start with an operator: =3 for status gives batch.status=3.
        /// </summary>
        static public string BatchManagerQuery(XmlDocument xmlFilter)
        {
            XmlNodeList xmlNodeList = xmlFilter.DocumentElement.ChildNodes;
            int i;
            XmlNode xmlNode;
            string strBatchTable = "";
            // The following expects the query generating procedure to do proper parameter
            // checking. In particular, if Batch Manager col db changes, the query 
            // designer must support this.
            string strBatch = "";
            string strTest = "";
            string strBatchAnd = "";
            string strTestAnd = "";
            int iPageSize = 0;
            #region building where clause
            for (i = 0; i < xmlNodeList.Count; i++)
            {
                xmlNode = xmlNodeList[i];
                string strText = xmlNode.InnerText;
                if (strText == null || strText == "")
                    continue;
                switch (xmlNode.LocalName)
                {
                    // pageSize becomes a top clause; a non-numeric value makes int.Parse throw.
                    case "pageSize":
                        iPageSize = int.Parse(strText);
                        break;
                    // Any non-empty allBatches switches the join to the legacy *= outer join, so
                    // batches without actions are still listed.
                    case "allBatches":
                        strBatchTable = "*";
                        break;
                    case "batchId":
                        strBatch += strBatchAnd + "batch.batch_id" + stringComparison(strText);
                        strBatchAnd = " and ";
                        break;
                    case "actionCount":
                        strBatch += strBatchAnd + "batch.action_count" + strText;
                        strBatchAnd = " and ";
                        break;
                    case "status":
                        strBatch += strBatchAnd + "batch.status" + strText;
                        strBatchAnd = " and ";
                        break;
                    case "batch_completed":
                        strBatch += strBatchAnd + "batch.batch_completed" + dateComparison(strText);
                        strBatchAnd = " and ";
                        break;
                    case "computer_name":
                        strTest += strTestAnd + "action_test.computer_name" + stringComparison(strText);
                        strTestAnd = " and ";
                        break;
                    case "retrynum":
                        strTest += strTestAnd + "action_test.retrynum" + strText;
                        strTestAnd = " and ";
                        break;
                    case "nextRetryTime":
                        strTest += strTestAnd + "action_test.nextRetryTime" + dateComparison(strText);
                        strTestAnd = " and ";
                        break;
                    case "actionStatus":
                        strTest += strTestAnd + "action_test.status" + strText;
                        strTestAnd = " and ";
                        break;
                    case "response":
                        strTest += strTestAnd + "action_test.response" + stringComparison(strText);
                        strTestAnd = " and ";
                        break;
                }
            }
            #endregion
            // Worked example: batchId EQ42 and computer_name BWweb give the where clause
            // batch.batch_id=action.batch_id and batch.batch_id='42' and exists(... and
            // action_test.computer_name like 'web%'). strBatchAnd is placed before strBatch and is
            // empty exactly when no batch condition was added, so the joining and appears only
            // when needed. Rows are ordered by batch and action order so FOR XML AUTO nests
            // actions under their batch.
            return "select " +
                (iPageSize > 0 
                        ? "top " + iPageSize.ToString() + " "
                        : "") +
                "batch.batch_id,batch.action_count action_count,batch.response batch_response," +
                "case batch.status " + bmStatusTranslation() + "end batch_status," +
                "convert(nvarchar(255),batch.batch_completed,21) batch_completed," +
                "batch.error_code batch_error_code,convert(nvarchar(255),batch.batch_submitted,21) batch_submitted," +
                "action.action_id,action.batch_id action_batch_id," +
                "action.computer_name computer_name,action.trustee_info trustee_info,action.order_number order_number," +
                "action.request request,action.response response," +
                "action.retrynum retryNum,action.totalretry totalRetry,convert(nvarchar(255),action.nextRetryTime,21) nextRetryTime," +
                "action.laststabtime laststabtime,action.heartbeat heartbeat,action.retryinterval retryinterval," +
                "case action.status " + bmStatusTranslation() + "end action_status," +
                "case action.retryType when 0 then 'Constant' when 1 then 'Linear' when 2 then 'Exponential' else 'Unknown' end retryType," +
                "case action.retryFailure when 0 then 'Continue' when 1 then 'Wait for operator' else 'Unknown' end retryFailure " +
                "from BM_Batches batch, BM_Actions action where batch.batch_id" + (strBatchTable == "" ? "" : "*") + "=action.batch_id" +
                strBatchAnd + strBatch + (strTest == "" ? "" : " and exists(select 1 from BM_Actions action_test where batch.batch_id = action_test.batch_id and " + strTest + ")") +
                " order by batch.batch_id, action.order_number" +
                " for xml auto,elements";
        }
        /// <summary>
        /// Builds a delete for one or more batch ids: a list containing a comma uses in(...), so
        /// 3,7 gives batch_id in(3,7), while a single id gives batch_id=3. The list is inserted as
        /// given.
        /// </summary>
        static public string DeleteBatchQuery(string strIdList)
        {
            return "delete BM_Batches where batch_id" +
                string.Format(strIdList.IndexOf(',') >= 0 ? " in({0})" : "={0}", strIdList);
        }
        /// <summary>
        /// Makes every action of the listed batches due now by setting nextRetryTime to the
        /// server's current time; ids are handled as in DeleteBatchQuery.
        /// </summary>
        static public string ExecuteBatchQuery(string strIdList)
        {
            return "update BM_Actions set nextRetryTime=getDate() where batch_id" +
                string.Format(strIdList.IndexOf(',') >= 0 ? " in({0})" : "={0}", strIdList);
        }
        /// <summary>
        /// Same shape as DeleteBatchQuery, but keyed on action_id in BM_Actions.
        /// </summary>
        static public string DeleteActionQuery(string strIdList)
        {
            return "delete BM_Actions where action_id" +
                string.Format(strIdList.IndexOf(',') >= 0 ? " in({0})" : "={0}", strIdList);
        }
        /// <summary>
        /// Same as ExecuteBatchQuery, for individual actions.
        /// </summary>
        static public string ExecuteActionQuery(string strIdList)
        {
            return "update BM_Actions set nextRetryTime=getDate() where action_id" +
                string.Format(strIdList.IndexOf(',') >= 0 ? " in({0})" : "={0}", strIdList);
        }
        /// <summary>
        /// Merges consecutive batch elements that carry the same batch_id into the first of them,
        /// and drops batches with no batch_id and actions with a missing or empty action_id. Only
        /// neighbours are compared, which is why the query orders by batch id. Example with
        /// children A(1), B(1), C(2): A becomes current and i moves to 1; B's actions move into A
        /// and B is removed, so C slides to index 1 without i changing; C then becomes current.
        /// </summary>
        static public void NormalizeBatches(XmlDocument xml)
        {
            XmlNode xmlRoot = xml.DocumentElement;
            string strBatchId = "";
            XmlNode xmlCurBatch = null;
            int i = 0;
            while (i < xmlRoot.ChildNodes.Count)
            {
                XmlNode xmlBatch = xmlRoot.ChildNodes[i];
                string strNewBatchId = Store.nodeString(xmlBatch, "batch_id", null);
                // Removing without advancing i lets the next sibling take the same index.
                if (strNewBatchId == null) // unknown
                    xmlRoot.RemoveChild(xmlBatch);
                else
                {
                    XmlNode xmlAction = xmlBatch.SelectSingleNode("action[not(action_id) or action_id='']");
                    while (xmlAction != null)
                    {
                        xmlBatch.RemoveChild(xmlAction);
                        xmlAction = xmlBatch.SelectSingleNode("action[not(action_id) or action_id='']");
                    }
                    if (strBatchId == strNewBatchId)
                    {
                        // AppendChild moves a node that is already in the document, so each pass
                        // finds the next action still left in the duplicate batch.
                        XmlNode xmlMovedAction = xmlBatch.SelectSingleNode("action");
                        while (xmlMovedAction != null)
                        {
                            xmlCurBatch.AppendChild(xmlMovedAction);
                            xmlMovedAction = xmlBatch.SelectSingleNode("action");
                        }
                        xmlRoot.RemoveChild(xmlBatch);
                    }
                    else
                    {
                        strBatchId = strNewBatchId;
                        xmlCurBatch = xmlBatch;
                        i++;
                    }
                }
            }
        }
        #endregion
        #region Helpers
        /// <summary>
        /// CASE branches shared by the batch and action status columns, mapping codes 0 to 15 to
        /// labels and anything else to Unknown; the caller appends the closing end.
        /// </summary>
        static private string bmStatusTranslation()
        {
            return "when 0 then 'Success' when 1 then 'Error' when 2 then 'Failure' " +
                "when 3 then 'Error and failure' when 4 then 'Pending' when 5 then 'Started' " +
                "when 6 then 'Received' when 7 then 'Received with errors' when 8 then 'Received with failures' " +
                "when 9 then 'Received with errors and failures' when 10 then 'Queued for retry' " +
                "when 11 then 'With incomplete prereq' when 12 then 'With complete prereq' " +
                "when 13 then 'Suspended' when 14 then 'Suspended with waits' " +
                "when 15 then 'Failed awaiting operator' else 'Unknown' ";
        }

        /// <summary>
        /// Style 126 reads ISO 8601 text such as the yyyy-MM-ddTHH:mm:ss values the filter produces
        /// for now().
        /// </summary>
        static private string sqlStringToDate(string strData)
        {
            return "convert(datetime," + strData + ",126)";
        }
        /// <summary>
        /// Doubles single quotes so the value stays inside its quoted literal: it's becomes it''s.
        /// </summary>
        static private string strSqlEscape(string str)
        {
            return str.Replace("'", "''");
        }

        /// <summary>
        /// Splits the text into a two-letter relation code and the value. EQ gives an exact =
        /// comparison, while BW, CT and EO wrap the value in % for begins with, contains and ends
        /// with under like, so CTerr gives like '%err%'. An unknown code uses like with the value
        /// unchanged, and text shorter than two characters makes Substring throw.
        /// </summary>
        static private string stringComparison(string strNodeText)
        {
            string strType = strNodeText.Substring(0, 2);
            string strData = strNodeText.Substring(2);
            switch (strType)
            {
                case "EQ": break;
                case "BW": strData = strData + '%'; break;
                case "CT": strData = '%' + strData + '%'; break;
                case "EO": strData = '%' + strData; break;
            }
            return (strType == "EQ" ? "=" : " like ") + "'" + strSqlEscape(strData) + "'";
        }

        /// <summary>
        /// Same split for dates: AR, BF and AT become &gt;=, &lt;= and =, and any other two
        /// characters are used as the operator as they stand. The value is quoted, escaped and
        /// converted with style 126, so AR plus a timestamp gives
        /// &gt;=convert(datetime,'timestamp',126).
        /// </summary>
        static private string dateComparison(string strNodeText)
        {
            string strType = strNodeText.Substring(0, 2);
            string strData = strNodeText.Substring(2);
            switch (strType)
            {
                case "AR": strType = ">="; break;
                case "BF": strType = "<="; break;
                case "AT": strType = "="; break;
            }
            return strType + sqlStringToDate("'" + strSqlEscape(strData) + "'");
        }
        #endregion
    }
}
