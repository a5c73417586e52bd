/*
 * Callbacks a SQL XML loader reports to: start, completion and error for queries (with the XML
 * result) and for commands (with an integer result), plus progress range, progress value and
 * status text.
 */
#region Basic using clauses
using System;
using System.Data.SqlClient;
using System.Xml;
#endregion

namespace MpfDbView
{
	#region Interface to implement for loading sql xml result file
	public interface SqlXmlLoaderEventHandler
	{
		void OnQueryStart();
		void OnQueryComplete(XmlDocument xmlResult);
		void OnQueryError(Exception exception);

		void OnCommandStart();
		void OnCommandComplete(int iResult);
		void OnCommandError(Exception exception);

		void InitProgressbar(int iMin, int iMax);
		void ShowProgress(int iValue);
		void ShowStatus(String strStatus);
	}
	#endregion
}
