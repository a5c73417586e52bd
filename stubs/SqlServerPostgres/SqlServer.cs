// Stand-in for SQL Server's client classes (SqlConnection, SqlCommand, SqlDataReader) in 005 MpfDbView, compiled in
// off Windows only: each statement goes to PostgreSQL through System.Data.Odbc, with the T-SQL forms that MpfQuery and
// MainFrame build turned into PostgreSQL's; FOR XML AUTO, ELEMENTS results come back in SQL Server's shape.
// The database is the connection's initial catalog; "(local)" is 127.0.0.1; integrated security logs in as mpfdbview
// (see .ci/services/postgres.sh).
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace MpfDbView
{
	public class SqlConnection
	{
		internal OdbcConnection odbc;

		public SqlConnection(string strConnectionString)
		{
			var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(strConnectionString);
			string strHost = builder.DataSource == "(local)" || builder.DataSource == "." ? "127.0.0.1" : builder.DataSource;
			string strUser = builder.IntegratedSecurity ? "mpfdbview" : builder.UserID;
			string strPassword = builder.IntegratedSecurity ? "mpfdbview" : builder.Password;
			// Integrated security does not use Windows authentication in this stub: it logs in
			// with the fixed name and password above, unlike SqlClient, and the connection goes to
			// PostgreSQL over ODBC rather than to SQL Server.
			odbc = new OdbcConnection("Driver={PostgreSQL Unicode};Server=" + strHost + ";Port=5432;Database="
				+ builder.InitialCatalog.ToLowerInvariant() + ";Uid=" + strUser + ";Pwd=" + strPassword + ";");
		}

		public void Open() { odbc.Open(); }
		public void Close() { odbc.Close(); }
	}

	public class SqlCommand
	{
		private const string strLiteral = @"(?<lit>'(?:[^']|'')*')";
		private string strCommand;
		private SqlConnection connection;
		private OdbcCommand command;

		public SqlCommand(string strCommand, SqlConnection connection)
		{
			this.strCommand = strCommand;
			this.connection = connection;
		}

		public int ExecuteNonQuery()
		{
			command = new OdbcCommand(translate(strCommand), connection.odbc);
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Unlike SqlClient's reader, all rows are fetched before this returns and only the first
		/// column of each is kept; a FOR XML query gives its whole XML as one row, or no row when
		/// the result is empty.
		/// </summary>
		public SqlDataReader ExecuteReader()
		{
			Match forXml = Regex.Match(strCommand, @"\s+for\s+xml\s+auto\s*,\s*elements\s*$", RegexOptions.IgnoreCase);
			command = new OdbcCommand(translate(forXml.Success ? strCommand.Substring(0, forXml.Index) : strCommand), connection.odbc);
			List<string> rows = new List<string>();
			using (OdbcDataReader reader = command.ExecuteReader())
			{
				if (forXml.Success)
				{
					string strXml = autoElements(strCommand.Substring(0, forXml.Index), reader);
					if (strXml != "") rows.Add(strXml);
				}
				else
					while (reader.Read()) rows.Add(reader.IsDBNull(0) ? null : text(reader.GetValue(0)));
			}
			return new SqlDataReader(rows);
		}

		public void Cancel()
		{
			if (command != null) command.Cancel();
		}

		// T-SQL -> PostgreSQL, never inside string literals
		private static string translate(string strSql)
		{
			Match top = Regex.Match(strSql, @"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
			if (top.Success) strSql = "select " + strSql.Substring(top.Length) + " limit " + top.Groups[1].Value;
			strSql = replace(strSql, @"\bconvert\(nvarchar\(\d+\),\s*([\w.]+),\s*21\)", "to_char($1,'YYYY-MM-DD HH24:MI:SS.MS')");
			strSql = replace(strSql, @"\bconvert\(datetime,\s*('(?:[^']|'')*'),\s*126\)", "cast($1 as timestamp)");
			strSql = replace(strSql, @"\bgetdate\(\)", "localtimestamp");
			strSql = replace(strSql, @"\+(?=\s*')|(?<=')\s*\+", "||");
			strSql = replace(strSql, @"\blike\b", "ilike");
			strSql = replace(strSql, @"^\s*delete\s+(?!from\b)", "delete from ");
			// old outer join: from T1 a, T2 b where a.x*=b.y [and ...]
			string strJoin = @"\bfrom\s+(\w+)\s+(\w+)\s*,\s*(\w+)\s+(\w+)\s+where\s+([\w.]+)\s*\*=\s*([\w.]+)";
			strSql = replace(strSql, strJoin + @"\s+and\b", "from $1 $2 left join $3 $4 on $5=$6 where");
			return replace(strSql, strJoin, "from $1 $2 left join $3 $4 on $5=$6");
		}

		private static string replace(string strSql, string strPattern, string strReplacement)
		{
			return Regex.Replace(strSql, strLiteral + "|" + strPattern,
				m => m.Groups["lit"].Success ? m.Value : m.Result(strReplacement), RegexOptions.IgnoreCase);
		}

		// FOR XML AUTO, ELEMENTS: an element per table alias, nested in select-list order, a child per non-NULL column;
		// a column that is not alias.column goes to the deepest element in place (the first table when none is yet)
		private static string autoElements(string strSelect, OdbcDataReader reader)
		{
			List<string> items = new List<string>();
			int iDepth = 0, iStart = 0, iFrom = -1;
			Match head = Regex.Match(strSelect, @"^\s*select\s+(top\s+\d+\s+)?", RegexOptions.IgnoreCase);
			for (int i = iStart = head.Length; i < strSelect.Length && iFrom < 0; i++)
			{
				char c = strSelect[i];
				if (c == '\'')
				{
					i = strSelect.IndexOf('\'', i + 1);
					while (i + 1 < strSelect.Length && strSelect[i + 1] == '\'') i = strSelect.IndexOf('\'', i + 2);
				}
				else if (c == '(') iDepth++;
				else if (c == ')') iDepth--;
				else if (iDepth == 0 && (c == ',' || Regex.IsMatch(strSelect.Substring(i), @"^\sfrom\s", RegexOptions.IgnoreCase)))
				{
					items.Add(strSelect.Substring(iStart, i - iStart).Trim());
					iStart = i + 1;
					if (c != ',') iFrom = i;
				}
			}
			string strTables = Regex.Split(strSelect.Substring(iFrom + 5), @"\b(?:where|order|group)\b", RegexOptions.IgnoreCase)[0];
			HashSet<string> tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			string strFirst = null;
			foreach (string strTable in strTables.Split(','))
			{
				string[] words = strTable.Trim().Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
				tables.Add(words[words.Length - 1]);
				if (strFirst == null) strFirst = words[words.Length - 1];
			}

			List<string> levels = new List<string>();
			int[] level = new int[items.Count];
			string[] names = new string[items.Count];
			for (int i = 0; i < items.Count; i++)
			{
				Match m = Regex.Match(items[i], @"^(\w+)\.(\w+)(?:\s+(?:as\s+)?(\w+))?$", RegexOptions.IgnoreCase);
				string strElement = m.Success && tables.Contains(m.Groups[1].Value) ? m.Groups[1].Value
					: levels.Count > 0 ? levels[levels.Count - 1] : strFirst;
				names[i] = m.Success ? (m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value)
					: Regex.Match(items[i], @"(\w+)$").Groups[1].Value;
				if (!levels.Contains(strElement)) levels.Add(strElement);
				level[i] = levels.IndexOf(strElement);
			}

			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlRoot = xmlDoc.CreateElement("ROOT");
			XmlElement[] open = new XmlElement[levels.Count];
			string[] keys = new string[levels.Count];
			while (reader.Read())
			{
				bool bChanged = false;
				for (int l = 0; l < levels.Count; l++)
				{
					string strKey = "";
					for (int i = 0; i < items.Count; i++)
						if (level[i] == l) strKey += (reader.IsDBNull(i) ? "\u0001" : text(reader.GetValue(i))) + "\u0002";
					if (!bChanged && open[l] != null && strKey == keys[l]) continue;
					bChanged = true;
					keys[l] = strKey;
					open[l] = xmlDoc.CreateElement(levels[l]);
					(l == 0 ? xmlRoot : open[l - 1]).AppendChild(open[l]);
					for (int i = 0; i < items.Count; i++)
						if (level[i] == l && !reader.IsDBNull(i))
							open[l].AppendChild(xmlDoc.CreateElement(names[i])).InnerText = text(reader.GetValue(i));
				}
			}
			return xmlRoot.InnerXml;
		}

		private static string text(object value)
		{
			return value is DateTime ? ((DateTime) value).ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public class SqlDataReader
	{
		private List<string> rows;
		private int iRow = -1;

		internal SqlDataReader(List<string> rows) { this.rows = rows; }

		public bool IsClosed { get { return rows == null; } }
		/// <summary>
		/// After Close, rows is null, so Read throws NullReferenceException in this stub, where
		/// SqlClient throws InvalidOperationException for a closed reader.
		/// </summary>
		public bool Read() { return ++iRow < rows.Count; }
		/// <summary>
		/// The index i is ignored: this always returns the current row's first column, whereas
		/// SqlClient returns column i.
		/// </summary>
		public SqlString GetSqlString(int i) { return rows[iRow] == null ? SqlString.Null : new SqlString(rows[iRow]); }
		public void Close() { rows = null; }
	}
}
