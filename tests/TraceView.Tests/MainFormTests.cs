/*
 * Drives the trace viewer's main form end to end, with a private HOME, registry store and watch
 * file, plus one direct check of the stack-state logic. Each test writes records into the trace
 * file named after a per-instance server name. It then pumps the message loop until the form's
 * tree reaches an expected shape. Dump turns a tree into a brace string so a failed assertion
 * shows what was built. Forms opened through Open are closed on Dispose, and the trace file is
 * deleted then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using TraceControllerStandIn;
using TraceView;
using Xunit;

public class MainFormTests : IDisposable
{
	const string Watches = @"<watches xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
  <watch beginsStack='true'>
    <begin tag='REQ' desc='Request begins'><display color='FF0000C0'>Request</display></begin>
    <end tag='REQ' desc='Request ends'><display add='true'> - done</display></end>
  </watch>
  <watch>
    <begin tag='CALL' desc='enter'>
      <display color='FF008000'><xsl:template match='/values'><t>Call <xsl:value-of select=""value[@name='query']""/></t></xsl:template></display>
      <info tag='CALL' desc='note'><display add='true'> (noted)</display></info>
    </begin>
    <end tag='CALL' desc='leave'/>
  </watch>
  <watch>
    <begin tag='ERR' desc='fail'><display>Error</display><unwindTo tag='CALL' desc='outer'/></begin>
  </watch>
</watches>";

	/// <summary>
	/// One temporary directory per test run, so registry data and watch files never touch the real
	/// user profile.
	/// </summary>
	static readonly string Home = Path.Combine(Path.GetTempPath(), "TraceViewTests" + Guid.NewGuid().ToString("N"));
	static MainFormTests()
	{
		Directory.CreateDirectory(Home);
		Environment.SetEnvironmentVariable("HOME", Home);
		// Mono read HOME at its start: point its registry's user store at the new HOME too
		typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("user_store", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
			.SetValue(null, Path.Combine(Home, ".mono/registry"));
	}

	readonly string m_server = "S" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
	readonly List<Form> m_forms = new List<Form>();

	/// <summary>
	/// Runs before every test: clears saved options and registers the watch file as the only
	/// procedure file.
	/// </summary>
	public MainFormTests()
	{
		Registry.CurrentUser.DeleteSubKeyTree(Options1Dlg.m_regkeyName, false);
		string watches = Path.Combine(Home, "watches.xml");
		File.WriteAllText(watches, Watches);
		Registry.CurrentUser.CreateSubKey(Options1Dlg.m_regkeyProcFilesFull).SetValue("File0", watches);
	}

	public void Dispose()
	{
		foreach (Form f in m_forms)
			f.Close();
		File.Delete(FileTraceController.GetTraceFile(m_server));
	}

	/// <summary>
	/// With firstRun the connection is not pre-registered, so the options test must add it through
	/// the dialog. The 300 ms pump always runs to its end, giving the form time to load and start
	/// reading.
	/// </summary>
	MainForm Open(bool firstRun = false)
	{
		if (!firstRun)
			Registry.CurrentUser.CreateSubKey(Options1Dlg.m_regkeyConnectionsFull).SetValue("C0", m_server);
		MainForm form = new MainForm();
		m_forms.Add(form);
		form.Show();
		Pump(() => false, 300);
		return form;
	}

	/// <summary>
	/// Fields are joined by \x03 and the description follows \x04. The tid lets records of one
	/// process land on different thread stacks.
	/// </summary>
	static string Record(string tag, string extra, string desc, int tid = 1)
	{
		return string.Join("\x03", "time=12:00:00", "tag=" + tag, "logLevel=1", "pid=0x10", "tid=0x" + tid, "module=web", "server=WEB1", "seq=1", extra) + "\x04" + desc + "\n";
	}

	static void Append(string server, params string[] records)
	{
		File.AppendAllText(FileTraceController.GetTraceFile(server), string.Concat(records));
	}

	/// <summary>
	/// Pumps events every 20 ms and returns true as soon as until holds, or false once ms has
	/// passed.
	/// </summary>
	static bool Pump(Func<bool> until, int ms = 5000)
	{
		for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(20))
		{
			Application.DoEvents();
			if (until())
				return true;
		}
		return false;
	}

	void AppendRequest(MainForm form)
	{
		// Thread 2 gets only a begin, so its request stays open. The ERR record unwinds to the
		// outer CALL frame, so Error becomes a sibling of that call under the request.
		Append(m_server,
			Record("REQ", "user=<user name='ann'/>", "Request begins"),
			Record("CALL", "query=select 1", "enter outer"),
			Record("REQ", "user=bob", "Request begins", 2),
			Record("CALL", "rows=3", "note"),
			Record("CALL", "query=select 2", "enter inner"),
			Record("ERR", "code=5", "fail"),
			Record("REQ", "status=500", "Request ends"));
		Assert.True(Pump(() => form.m_root.Nodes.Count == 2 && form.m_root.Nodes[0].Text == "Request - done"), Dump(form.m_root));
	}

	static string Dump(TreeNode node)
	{
		string s = node.Text + "{";
		foreach (TreeNode n in node.Nodes)
			s += Dump(n) + ",";
		return s + "}";
	}

	[Fact]
	public void RecordsBuildTheStackTreeOfEachProcessAndThread()
	{
		MainForm form = Open();
		AppendRequest(form);

		// The second top-level node is thread 2's unfinished request, still marked as processing.
		Assert.Equal("Stack Traces{Request - done{Call select 1 (noted){Call select 2{},},Error{},},Request - processing{},}", Dump(form.m_root));
		TreeNode request = form.m_root.Nodes[0];
		Assert.Equal(Color.FromArgb(unchecked((int)0xFF0000C0)), request.ForeColor);
		Assert.Equal(Color.FromArgb(unchecked((int)0xFF008000)), request.Nodes[0].ForeColor);
		// Error has no color attribute, so only a non-transparent default color is checked.
		Assert.NotEqual(0, request.Nodes[1].ForeColor.A);
	}

	[Fact]
	public void FramesOfAStackWithoutItsTopKeepTheirExtraInfo()
	{
		MainForm form = Open();
		// Thread 3 never gets a REQ begin, yet the info record must still add its text to the open
		// call.
		Append(m_server, Record("CALL", "query=select 1", "enter outer", 3), Record("CALL", "rows=3", "note", 3));
		Assert.True(Pump(() => form.m_root.Nodes.Count == 1 && form.m_root.Nodes[0].Nodes[0].Text == "Call select 1 (noted)"), Dump(form.m_root));
	}

	[Fact]
	public void AnUnwindingBeginOpensTheFirstFrameOfAStack()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(Watches);
		ProcWatch watch = new ProcWatch();
		watch.Init((XmlElement) doc.SelectSingleNode("//watch[begin/unwindTo]"));
		ProcInfo info = new ProcInfo();
		info.LoadFromStreamer(new StringReader(Record("ERR", "code=5", "fail")));
		StackTraceState state = new StackTraceState();
		// A bare root node stands in for the form's tree, so the ERR record has no enclosing
		// stack.
		state.m_nodeCurrent = new TreeView().Nodes.Add("");
		Assert.True(state.CheckForStackFrameChange(info, watch));
		Assert.Equal("Error - processing", state.m_nodeCurrent.Text);
	}

	[Fact]
	public void AValueThatIsNotXmlIsShownAsTextAndLaterRecordsGoOn()
	{
		MainForm form = Open();
		// The query value contains '<', so it cannot be parsed as XML and must not break reading
		// of the records after it.
		Append(m_server, Record("REQ", "user=bob", "Request begins"), Record("CALL", "query=select 1 where a<b", "enter outer"),
			Record("CALL", "rows=0", "leave"), Record("REQ", "status=200", "Request ends"));
		Assert.True(Pump(() => form.m_root.Nodes.Count == 1 && form.m_root.Nodes[0].Text == "Request - done"), Dump(form.m_root));
		Assert.Equal("Call select 1 where a<b", form.m_root.Nodes[0].Nodes[0].Text);
	}

	[Fact]
	public void SelectedNodesPageHoldsItsItems()
	{
		MainForm form = Open();
		AppendRequest(form);

		form.treeTraces.SelectedNode = form.m_root.Nodes[0];
		string page = File.ReadAllText(form.m_pageFile);
		Assert.Contains("class='traceDiv'", page);
		Assert.Contains("<b>user</b>", page);
		// The XML-valued extra of the begin record is shown escaped. The status comes from the end
		// record, and seq is never listed.
		Assert.Contains("&lt;user name=\"ann\"&gt;", page);
		Assert.Contains("<b>status</b></td><td valign='top'>500<", page);
		Assert.DoesNotContain("<b>seq</b>", page);

		form.treeTraces.SelectedNode = form.m_root.Nodes[0].Nodes[0];
		page = File.ReadAllText(form.m_pageFile);
		Assert.Contains("select 1", page);
		Assert.Contains("<b>rows</b></td><td valign='top'>3<", page);
		// The child's page shows only its own records, not the description of the request around
		// it.
		Assert.DoesNotContain("Request begins", page);
	}

	[Fact]
	public void FindSelectsTheNextMatchingNode()
	{
		MainForm form = Open();
		AppendRequest(form);

		form.comboFind.Text = "call";
		form.buttonFind.PerformClick();
		Assert.Equal("Call select 1 (noted)", form.treeTraces.SelectedNode.Text);
		form.buttonFind.PerformClick();
		Assert.Equal("Call select 2", form.treeTraces.SelectedNode.Text);
		// The third click wraps past the last match back to the first. The search text is also
		// stored first in the combo's history.
		form.buttonFind.PerformClick();
		Assert.Equal("Call select 1 (noted)", form.treeTraces.SelectedNode.Text);
		Assert.Equal("call", form.comboFind.Items[0]);
	}

	[Fact]
	public void PauseHoldsRecordsBackUntilResume()
	{
		MainForm form = Open();
		form.buttonPause.PerformClick();
		Append(m_server, Record("REQ", "user=bob", "Request begins"));
		// All 1000 ms must pass with no node built while paused.
		Assert.False(Pump(() => form.m_root.Nodes.Count != 0, 1000));
		form.buttonResume.PerformClick();
		Assert.True(Pump(() => form.m_root.Nodes.Count == 1));
		Assert.Equal("Request - processing", form.m_root.Nodes[0].Text);
	}

	[Fact]
	public void OptionsKeepProcedureFilesAndConnectionsAndRefuseDuplicates()
	{
		MainForm form = Open(true);
		int errors = 0;
		bool driven = false;
		// Clicking Options blocks inside the dialog, so this timer drives the dialog and dismisses
		// message boxes during that blocking call.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			foreach (Form f in Application.OpenForms)
			{
				if (f.GetType().Name == "MessageBoxForm")
				{
					errors++;
					f.Close();
					return;
				}
			}
			foreach (Form f in Application.OpenForms)
			{
				// The driven flag makes the dialog be filled only once, although the timer keeps
				// ticking while it is open.
				if (f is Options1Dlg && !driven)
				{
					driven = true;
					Control text = f.Controls.Find("textConnection", true)[0];
					Button add = (Button) f.Controls.Find("buttonAddConnection", true)[0];
					// The two adds differ only in case, so the second is expected to be refused
					// with exactly one message box.
					text.Text = m_server.ToLower();
					add.PerformClick();
					text.Text = m_server;
					Button ok = (Button) f.Controls.Find("buttonOK", true)[0];
					// Deferred with BeginInvoke so this tick returns before the refusing message
					// box opens, letting a later tick find and close it.
					f.BeginInvoke((MethodInvoker) delegate { add.PerformClick(); ok.PerformClick(); });
					return;
				}
			}
		};
		timer.Start();
		form.buttonOptions.PerformClick();
		timer.Stop();
		Assert.Equal(1, errors);

		// The connection saved by the dialog must actually be read by the running form.
		Append(m_server, Record("REQ", "user=bob", "Request begins"));
		Assert.True(Pump(() => form.m_root.Nodes.Count == 1));

		using (Options1Dlg dlg = new Options1Dlg())
		{
			CheckedListBox connections = (CheckedListBox) dlg.Controls.Find("boxConnections", true)[0];
			// The machine name is expected before the added server, with the refused duplicate
			// absent.
			Assert.Equal(new object[] { Environment.MachineName, m_server }, connections.Items.Cast<object>().ToArray());
			ListView procs = (ListView) dlg.Controls.Find("listProcs", true)[0];
			Assert.Equal(Path.Combine(Home, "watches.xml"), procs.Items[0].Text);
			Assert.Equal(1, procs.Items.Count);
		}
	}
}
