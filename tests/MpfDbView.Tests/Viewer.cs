using System;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MpfDbView.Tests
{
	// Runs the viewer in this process as if started as MpfDbView.exe (its description files lie beside it),
	// with Mono's registry under a temporary HOME.
	static class Viewer
	{
		[DllImport("__Internal")]
		static extern int mono_runtime_set_main_args(int argc, string[] argv);
		const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

		static bool ready;

		// called by each test class's constructor, before any of the viewer's classes is touched
		public static void Setup()
		{
			if (ready) return;
			ready = true;
			string home = Path.Combine(Path.GetTempPath(), "MpfDbView.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			EventHandler clean = (s, e) => { if (Directory.Exists(home)) Directory.Delete(home, true); };
			AppDomain.CurrentDomain.DomainUnload += clean;
			AppDomain.CurrentDomain.ProcessExit += clean;
			Environment.SetEnvironmentVariable("HOME", home);
			// Mono read HOME at its start: point its registry's user store at the new HOME too
			typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static)
				.SetValue(null, Path.Combine(home, ".mono/registry"));
			mono_runtime_set_main_args(1, new[] { typeof(MainFrame).Assembly.Location });
		}

		// a first start: no stored settings
		public static MainFrame Fresh()
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Provisioning\MpfDbView", false);
			Settings.ui.SetDefault();
			Settings.batchManager.SetDefault();
			Settings.options.SetDefault();
			MpfQuery.xmlCurrentBMFilter = MpfQuery.xmlCurrentBMResult = null;
			return Start();
		}

		// as MainFrame.Main does it
		public static MainFrame Start()
		{
			Settings.Load();
			MainFrame frame = new MainFrame();
			frame.Show();
			return frame;
		}

		public static T Field<T>(object o, string name) { return (T) o.GetType().GetField(name, Any).GetValue(o); }

		public static object Call(object o, string name, params object[] args) { return o.GetType().GetMethod(name, Any).Invoke(o, args); }

		public static void Click(MainFrame frame, string handler) { Call(frame, handler, null, EventArgs.Empty); }

		public static string[] Texts(System.Collections.IEnumerable items) { return items.Cast<object>().Select(i => i.ToString()).ToArray(); }

		public static string[] Headers(ListView list) { return list.Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray(); }

		public static string[] Column(ListView list, int i) { return list.Items.Cast<ListViewItem>().Select(r => r.SubItems[i].Text).ToArray(); }

		// answers the next message box with this caption; the function returns its text
		public static Func<string> Answer(string caption, DialogResult result)
		{
			string text = null;
			Thread thread = new Thread(() =>
			{
				for (int i = 0; i < 400 && text == null; i++)
				{
					Thread.Sleep(50);
					try
					{
						foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
							if (form.Text == caption && form.GetType().Name == "MessageBoxForm")
							{
								text = (string) form.GetType().GetField("msgbox_text", Any).GetValue(form);
								form.Invoke((Action) (() => form.DialogResult = result));
							}
					}
					catch (InvalidOperationException) { }
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return () => { thread.Join(); return text; };
		}

		// waits for the loader's query or command, and the query a command starts after it
		public static void Wait(MainFrame frame)
		{
			SqlXmlLoader loader = Field<SqlXmlLoader>(frame, "loader");
			// the loader's callbacks run on this thread, in DoEvents
			for (Thread thread = null; thread != Field<Thread>(loader, "_thread"); Application.DoEvents())
			{
				thread = Field<Thread>(loader, "_thread");
				Assert.True(thread.Join(30000));
			}
		}
	}

	// the stand-in's PostgreSQL databases (.ci/services/postgres.sh), seeded anew
	static class Db
	{
		static string Connection(string db)
		{
			return "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=" + db + ";Uid=mpfdbview;Pwd=mpfdbview;";
		}

		public static void Seed()
		{
			string dir = Path.GetDirectoryName(typeof(Db).Assembly.Location);
			Execute("mpfconfig", File.ReadAllText(Path.Combine(dir, "config.sql")));
			Execute("mpftranlogdata", File.ReadAllText(Path.Combine(dir, "tranlog.sql")));
		}

		public static void Execute(string db, string sql)
		{
			using (OdbcConnection connection = new OdbcConnection(Connection(db)))
			{
				connection.Open();
				new OdbcCommand(sql, connection).ExecuteNonQuery();
			}
		}

		public static string[] Ids(string sql)
		{
			using (OdbcConnection connection = new OdbcConnection(Connection("mpftranlogdata")))
			{
				connection.Open();
				OdbcDataReader reader = new OdbcCommand(sql, connection).ExecuteReader();
				var ids = new System.Collections.Generic.List<string>();
				while (reader.Read()) ids.Add(reader.GetString(0));
				return ids.ToArray();
			}
		}
	}
}
