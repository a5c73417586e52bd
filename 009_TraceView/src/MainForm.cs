/*
 * Runs the TraceView window. On load it reads procedure files into watches and attaches a trace
 * controller to each active connection. Controller events are marshalled to the UI thread, split
 * into records and fed into open stack-trace states that build nodes under one root node. Options
 * reconnects by calling Disconnect and then Connect. Selecting a node renders its frame to one
 * temporary page shown in the browser, and Find Next searches the tree in order.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using TRACEEVENTLib;

[assembly: InternalsVisibleTo("TraceView.Tests")]

namespace TraceView
{
	/// <summary>
	/// Main window: the tree of stack traces on the left, the selected frame's page on the right,
	/// the find box and the trace commands on top. Records from the trace controllers of the
	/// active connections are turned into stack frames as the procedure files' watches say.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		public const string m_regkeyFindFull = "Software\\Microsoft\\TraceView\\Find";

		internal TreeView treeTraces;
		internal WebBrowser browser;
		internal NoDingComboBox comboFind;
		internal Button buttonStart, buttonStop, buttonPause, buttonResume, buttonOptions, buttonFind;
		internal TreeNode m_root;
		/// <summary>
		/// The process id keeps two running instances from sharing a page: process 1234 writes
		/// TraceView1234.htm in the temp folder. OnClosed deletes it.
		/// </summary>
		internal string m_pageFile = Path.Combine(Path.GetTempPath(), string.Format("TraceView{0}.htm", System.Diagnostics.Process.GetCurrentProcess().Id));

		MRUListHelper m_findMRU;
		ArrayList m_procWatches = new ArrayList();
		/// <summary>
		/// m_controllers and m_connections are filled together, so index i of one is the computer
		/// the controller at index i attached to.
		/// </summary>
		ArrayList m_controllers = new ArrayList();
		ArrayList m_connections = new ArrayList();
		/// <summary>
		/// Open StackTraceState objects; EndStackTrace removes each one once its top frame ends.
		/// </summary>
		ArrayList m_stacks = new ArrayList();

		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		public static string GetAppRelativeFile(string file)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
		}

		public static void ShowError(string text)
		{
			MessageBox.Show(text, "TraceView", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public MainForm()
		{
			InitializeComponent();
			StackFrame.InitHTMLDisplayStuff();
			m_findMRU = new MRUListHelper(comboFind);
			m_findMRU.LoadFromRegistry(m_regkeyFindFull);
		}

		/// <summary>
		/// The bar is added after the split container because docking lays out controls from the
		/// back of the z-order first: the Top bar claims its strip, and the Fill split takes the
		/// rest. m_root is the single top-level node that new traces start from.
		/// </summary>
		private void InitializeComponent()
		{
			FlowLayoutPanel bar = new FlowLayoutPanel();
			SplitContainer split = new SplitContainer();
			treeTraces = new TreeView();
			browser = new WebBrowser();
			comboFind = new NoDingComboBox();
			buttonStart = AddButton(bar, "&Start", new EventHandler(buttonStart_Click));
			buttonStop = AddButton(bar, "S&top", new EventHandler(buttonStop_Click));
			buttonPause = AddButton(bar, "&Pause", new EventHandler(buttonPause_Click));
			buttonResume = AddButton(bar, "&Resume", new EventHandler(buttonResume_Click));
			buttonOptions = AddButton(bar, "&Options...", new EventHandler(buttonOptions_Click));
			Label label = new Label();
			label.Text = "Find:";
			label.AutoSize = true;
			label.Margin = new Padding(12, 8, 0, 0);
			bar.Controls.Add(label);
			comboFind.Width = 200;
			comboFind.KeyPress += new KeyPressEventHandler(comboFind_KeyPress);
			bar.Controls.Add(comboFind);
			buttonFind = AddButton(bar, "Find &Next", new EventHandler(buttonFind_Click));
			bar.Dock = DockStyle.Top;
			bar.AutoSize = true;

			m_root = treeTraces.Nodes.Add("No stack traces yet.");
			treeTraces.Dock = DockStyle.Fill;
			treeTraces.HideSelection = false;
			treeTraces.AfterSelect += new TreeViewEventHandler(treeTraces_AfterSelect);
			browser.Dock = DockStyle.Fill;
			split.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(treeTraces);
			split.Panel2.Controls.Add(browser);

			ClientSize = new Size(1000, 700);
			split.Size = ClientSize;
			split.SplitterDistance = 400;
			Controls.Add(split);
			Controls.Add(bar);
			Text = "TraceView";
		}

		static Button AddButton(Control bar, string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.Click += click;
			bar.Controls.Add(button);
			return button;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Connect();
		}

		/// <summary>
		/// Controllers are stopped before the find list is saved and the page deleted; File.Delete
		/// does not throw when no page was ever written.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			Disconnect();
			m_findMRU.SaveToRegistry(m_regkeyFindFull);
			File.Delete(m_pageFile);
			base.OnClosed(e);
		}

		// Loads the procedure files and connections kept by the Options dialog, then attaches a
		// trace controller to each active connection and starts it.
		void Connect()
		{
			// Cleared so that reconnecting after Options does not duplicate watches.
			m_procWatches.Clear();
			string[] files = Options1Dlg.GetProcFiles();
			if (files != null)
				foreach (string file in files)
				{
					// A bad file is reported and skipped; any watches already added from it before
					// the failure stay in the list.
					try
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(file);
						foreach (XmlElement elem in doc.SelectNodes("//watch"))
						{
							ProcWatch watch = new ProcWatch();
							watch.Init(elem);
							m_procWatches.Add(watch);
						}
					}
					catch (Exception e)
					{
						ShowError(string.Format("Failed to load procedure file {0}:\n\n{1}", file, e.Message));
					}
				}

			TraceConnection[] connections = Options1Dlg.GetTraceConnections();
			if (connections == null)
			{
				Options1Dlg.AddLocalComputerToConnections();
				connections = Options1Dlg.GetTraceConnections();
			}
			foreach (TraceConnection connection in connections)
			{
				if (!connection.m_bActive)
					continue;
				try
				{
					TraceController controller = CreateController();
					controller.TraceEvent += new _ITraceControllerEvents_TraceEventEventHandler(controller_TraceEvent);
					// Both lists gain the entry only after AttachToServer succeeds and before
					// Start, so a controller whose Start fails is still stopped and detached by
					// Disconnect.
					controller.AttachToServer(connection.m_Computer);
					m_controllers.Add(controller);
					m_connections.Add(connection.m_Computer);
					controller.Start();
				}
				catch (Exception e)
				{
					ShowError(string.Format("Failed to start tracing on {0}:\n\n{1}", connection.m_Computer, e.Message));
				}
			}
		}

		void Disconnect()
		{
			for (int i = 0; i < m_controllers.Count; i++)
			{
				TraceController controller = (TraceController) m_controllers[i];
				try
				{
					controller.Stop();
					controller.DetachFromServer((string) m_connections[i]);
				}
				catch (Exception e)
				{
					ShowError(e.Message);
				}
				// Unsubscribing with a new delegate works because delegate removal compares target
				// and method; this runs even when Stop or detaching failed.
				controller.TraceEvent -= new _ITraceControllerEvents_TraceEventEventHandler(controller_TraceEvent);
			}
			m_controllers.Clear();
			m_connections.Clear();
		}

		// The class named by the setting "TraceController", else the COM class.
		static TraceController CreateController()
		{
			string type = ConfigurationManager.AppSettings["TraceController"];
			if (type == null || type.Length == 0)
				return new TraceController();
			// Type.GetType with true throws when the name cannot be resolved, and the cast throws
			// if the type is not a TraceController.
			return (TraceController) Activator.CreateInstance(Type.GetType(type, true));
		}

		void ForEachController(Action<TraceController> command)
		{
			foreach (TraceController controller in m_controllers)
			{
				try
				{
					command(controller);
				}
				catch (Exception e)
				{
					ShowError(e.Message);
				}
			}
		}

		private void buttonStart_Click(object sender, EventArgs e) { ForEachController(c => c.Start()); }
		private void buttonStop_Click(object sender, EventArgs e) { ForEachController(c => c.Stop()); }
		private void buttonPause_Click(object sender, EventArgs e) { ForEachController(c => c.Pause()); }
		private void buttonResume_Click(object sender, EventArgs e) { ForEachController(c => c.Resume()); }

		private void buttonOptions_Click(object sender, EventArgs e)
		{
			using (Options1Dlg dlg = new Options1Dlg())
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
			}
			Disconnect();
			Connect();
		}

		// Raised on the controller's thread; the records are handled on the UI thread.
		private void controller_TraceEvent(string strData)
		{
			// BeginInvoke needs a window handle, so records arriving before the handle exists or
			// after it is gone are dropped.
			if (IsHandleCreated)
				BeginInvoke(new _ITraceControllerEvents_TraceEventEventHandler(AddRecords), new object[] { strData });
		}

		void AddRecords(string strData)
		{
			StringReader reader = new StringReader(strData);
			while (reader.Peek() > -1)
			{
				ProcInfo info = new ProcInfo();
				if (info.LoadFromStreamer(reader))
					AddRecord(info);
			}
		}

		// Feeds one record into the stack trace of its process and thread, or starts one.
		void AddRecord(ProcInfo info)
		{
			// Only the first open state that claims the record handles it, and a claimed record
			// never starts a new trace, even if nothing in it changes the frame.
			foreach (StackTraceState state in m_stacks)
			{
				if (!state.ItemBelongsToStackTrace(info))
					continue;
				if (state.IsExtraItem(info))
					return;
				// -1 means no end of the current frame's watch matches; otherwise the index picks
				// which end proc is used.
				int iWhichEnd = state.m_frame.m_procWatching.ProcInfoMatchesEnd(info);
				if (iWhichEnd != -1)
				{
					if (state.PopStackFrame(info, iWhichEnd))
						EndStackTrace(state, state.m_frame.m_procWatching.m_endProcs[iWhichEnd], info);
					return;
				}
				foreach (ProcWatch watch in m_procWatches)
					if (state.CheckForStackFrameChange(info, watch))
						return;
				return;
			}

			foreach (ProcWatch watch in m_procWatches)
			{
				int iWhichBegin = watch.ProcInfoMatchesBegin(info);
				if (iWhichBegin == -1)
					continue;
				StackTraceState state = new StackTraceState();
				state.m_nodeCurrent = m_root;
				if (!watch.BeginsStack)
					state.BeginBrokenStack(info);
				m_stacks.Add(state);
				state.PushStackFrame(info, watch, iWhichBegin);
				// A stack-beginning watch with no ends, whose pushed node sits directly under
				// m_root, is ended at once, so it never stays open in m_stacks.
				if (!watch.HasEnds && state.m_nodeCurrent.Parent == m_root && watch.BeginsStack)
					EndStackTrace(state, null, info);
				return;
			}
		}

		// The top-level frame has ended: it is no longer processing.
		void EndStackTrace(StackTraceState state, TraceWatch endWatch, ProcInfo info)
		{
			TreeNode top = state.m_nodeCurrent;
			// Strips the 13-character suffix: "Send - processing" becomes "Send".
			if (top.Text.EndsWith(" - processing"))
				top.Text = top.Text.Substring(0, top.Text.Length - " - processing".Length);
			if (endWatch != null)
				endWatch.UpdateTreeNodeDisplay(top, info);
			m_stacks.Remove(state);
		}

		private void treeTraces_AfterSelect(object sender, TreeViewEventArgs e)
		{
			StackFrame frame = e.Node.Tag as StackFrame;
			if (frame == null)
				return;
			frame.RenderToFile(m_pageFile);
			browser.Navigate(new Uri(m_pageFile));
		}

		private void comboFind_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				FindNext();
			}
		}

		private void buttonFind_Click(object sender, EventArgs e)
		{
			FindNext();
		}

		// Selects the next node after the selected one, in tree order and wrapping round, whose
		// text holds the find text.
		internal void FindNext()
		{
			string find = comboFind.Text;
			if (find.Length == 0)
				return;
			m_findMRU.UseItem(find);
			// Written back after UseItem so the box keeps showing the searched text.
			comboFind.Text = find;

			ArrayList nodes = new ArrayList();
			CollectNodes(treeTraces.Nodes, nodes);
			// IndexOf gives -1 when nothing is selected, so the scan starts at index 0. With 5
			// nodes and index 3 selected, it visits 4, 0, 1, 2, then 3 last.
			int start = nodes.IndexOf(treeTraces.SelectedNode);
			for (int i = 1; i <= nodes.Count; i++)
			{
				TreeNode node = (TreeNode) nodes[(start + i) % nodes.Count];
				StackFrame frame = node.Tag as StackFrame;
				if (frame != null && frame.DoesMatchFind(node, find.ToUpper()))
				{
					treeTraces.SelectedNode = node;
					node.EnsureVisible();
					return;
				}
			}
		}

		static void CollectNodes(TreeNodeCollection nodes, ArrayList list)
		{
			foreach (TreeNode node in nodes)
			{
				list.Add(node);
				CollectNodes(node.Nodes, list);
			}
		}
	}
}
