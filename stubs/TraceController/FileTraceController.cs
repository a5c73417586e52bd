// Stand-in for the trace controller COM server (TRACEEVENTLib.TraceController), which does not exist
// off Windows. AttachToServer(server) follows the file "<server>.trace" in the folder named by the
// appSettings key "TraceFolder" (relative to the program's folder; "traces" when unset). After Start,
// each record appended to it (the lines up to and including one holding '\x04', as
// ProcInfo.LoadFromStreamer reads them) is raised once through TraceEvent from a worker thread.
// Pause holds the place until Resume; Stop and DetachFromServer stop following.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using TRACEEVENTLib;

namespace TraceControllerStandIn
{
	public class FileTraceController : TraceController
	{
		public event _ITraceControllerEvents_TraceEventEventHandler TraceEvent;

		readonly object m_lock = new object();
		string m_file;
		long m_pos;
		bool m_running, m_paused;
		Thread m_thread;

		public static string GetTraceFile(string server)
		{
			string folder = ConfigurationManager.AppSettings["TraceFolder"];
			folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(folder) ? "traces" : folder);
			return Path.Combine(folder, server + ".trace");
		}

		public void AttachToServer(string server)
		{
			lock (m_lock) m_file = GetTraceFile(server);
		}

		public void DetachFromServer(string server)
		{
			Stop();
			lock (m_lock) m_file = null;
		}

		public void Start()
		{
			lock (m_lock)
			{
				if (m_file == null)
					throw new InvalidOperationException("Not attached to a server.");
				if (m_running)
					return;
				Directory.CreateDirectory(Path.GetDirectoryName(m_file));
				m_pos = File.Exists(m_file) ? new FileInfo(m_file).Length : 0;
				m_running = true;
				m_paused = false;
				m_thread = new Thread(Follow);
				m_thread.IsBackground = true;
				m_thread.Start(m_file);
			}
		}

		public void Stop()
		{
			Thread t;
			lock (m_lock)
			{
				m_running = false;
				t = m_thread;
				m_thread = null;
			}
			if (t != null && t != Thread.CurrentThread)
				t.Join();
		}

		public void Pause()
		{
			lock (m_lock) m_paused = true;
		}

		public void Resume()
		{
			lock (m_lock) m_paused = false;
		}

		public void SetFilter(string filterXML)
		{
			throw new NotSupportedException("SetFilter is not supported by the trace controller stand-in.");
		}

		public void SetTraceKeyInfo(string keyName, string valueNames, bool leaveOtherSettings)
		{
			throw new NotSupportedException("SetTraceKeyInfo is not supported by the trace controller stand-in.");
		}

		// Reads whole records appended since the last read; a record still being written waits.
		void Follow(object file)
		{
			while (true)
			{
				List<string> records = null;
				lock (m_lock)
				{
					if (!m_running)
						return;
					if (!m_paused && File.Exists((string)file))
						records = ReadRecords((string)file);
				}
				if (records != null)
					foreach (string record in records)
					{
						_ITraceControllerEvents_TraceEventEventHandler handler = TraceEvent;
						if (handler != null)
							handler(record);
					}
				else
					Thread.Sleep(50);
			}
		}

		List<string> ReadRecords(string file)
		{
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				if (fs.Length <= m_pos)
					return null;
				fs.Position = m_pos;
				byte[] data = new byte[fs.Length - m_pos];
				int n = fs.Read(data, 0, data.Length);
				int end = Array.LastIndexOf(data, (byte)4, n - 1);
				if (end == -1)
					return null;
				end = Array.IndexOf(data, (byte)'\n', end);
				if (end == -1)
					return null;
				m_pos += end + 1;
				List<string> records = new List<string>();
				StringBuilder sb = new StringBuilder();
				using (StringReader reader = new StringReader(Encoding.UTF8.GetString(data, 0, end + 1)))
					for (string line; (line = reader.ReadLine()) != null; )
					{
						sb.Append(line);
						if (line.IndexOf('\x04') == -1)
							sb.Append('\n');
						else
						{
							records.Add(sb.ToString());
							sb.Length = 0;
						}
					}
				return records;
			}
		}
	}
}
