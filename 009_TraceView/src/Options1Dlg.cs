/*
 * Keeps two per-user lists in the registry under HKCU\Software\Microsoft\TraceView: procedure
 * filter file paths, and connection machine names that each carry an active flag. The static
 * readers GetProcFiles and GetTraceConnections load these lists, and the constructor copies them
 * into a ListView and a CheckedListBox. OK deletes both subkeys and rewrites them from the
 * controls. Values are named File0, File1… and C0, C1…, and an unchecked connection is stored with
 * a leading '!'. Cancel only closes the dialog, and the Add and Remove buttons are enabled or
 * disabled by the text-change and selection handlers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TraceView
{
	public class Options1Dlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listProcs;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Each Full path must equal m_regkeyName plus a backslash plus the short subkey name,
		/// because the readers open the full path while buttonOK_Click opens the short name under
		/// the parent key.
		/// </summary>
		public const string m_regkeyName = "Software\\Microsoft\\TraceView";
		public const string m_regkeyProcFiles = "ProcFiles";
		public const string m_regkeyProcFilesFull = "Software\\Microsoft\\TraceView\\ProcFiles";
		public const string m_regkeyConnections = "Connection";
		public const string m_regkeyConnectionsFull = "Software\\Microsoft\\TraceView\\Connection";
		private System.Windows.Forms.TabControl tabOptions;
		private System.Windows.Forms.TabPage tabProcs;
		private System.Windows.Forms.TabPage tabConnections;

		// Returns array of strings with the names of the procedure filter files
		// registered in HKCU\Software\Microsoft\TraceView
		public static string[] GetProcFiles()
		{
			// Returns null when the key does not exist, so callers must check for null.
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(m_regkeyProcFilesFull);
			if (k == null){
				return null;
			}
			// The array of value names is overwritten in place with each value's data, giving one
			// path per value. A value that is not a string makes the cast throw, and the whole
			// list then comes back as null.
			string[] valueNames = k.GetValueNames();
			try{
				for (int i=0; i<valueNames.Length; i++){
					valueNames[i] = (string)k.GetValue(valueNames[i]);
				}
				return valueNames;
			}
			catch{
				return null;
			}
			finally{
				k.Close();
			}
		}

		// Returns array of TraceConnections structures with the machine names and other info
		// registered in HKCU\Software\Microsoft\TraceView
		public static TraceConnection[] GetTraceConnections()
		{
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(m_regkeyConnectionsFull);
			if (k == null){
				return null;
			}
			string[] connNames = k.GetValueNames();
			TraceConnection[] connections = new TraceConnection[connNames.Length];
			try{
				for (int i=0; i<connNames.Length; i++){
					string s = (string)k.GetValue(connNames[i]);
					// For example "!HOST" gives m_Computer "HOST" inactive, while "HOST" stays
					// active. A missing value makes s null, which throws and ends in the null
					// return.
					if (s.IndexOf('!') == 0){
						// Starts with '!' so connection is not active
						connections[i].m_Computer = s.Substring(1);
						connections[i].m_bActive = false;
					}
					else{
						connections[i].m_Computer = s;
						connections[i].m_bActive = true;
					}
				}
				return connections;
			}
			catch{
				return null;
			}
			finally{
				k.Close();
			}
		}

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textConnection;
		private System.Windows.Forms.Button buttonAddConnection;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckedListBox boxConnections;
		private System.Windows.Forms.Button buttonRemoveConnection;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Options1Dlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			string[] procFileNames = GetProcFiles();

			// Add the procedure filter files
			if (procFileNames != null){
				for (int i=0; i<procFileNames.Length; i++){
					listProcs.Items.Add(procFileNames[i]);
				}
			}

			TraceConnection[] traceConnections = GetTraceConnections();

			if (traceConnections != null){
				for (int i=0; i<traceConnections.Length; i++){
					// The check state mirrors m_bActive, and buttonOK_Click turns it back into the
					// '!' prefix.
					boxConnections.Items.Add(traceConnections[i].m_Computer, traceConnections[i].m_bActive? CheckState.Checked: CheckState.Unchecked);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabOptions = new System.Windows.Forms.TabControl();
			this.tabConnections = new System.Windows.Forms.TabPage();
			this.buttonRemoveConnection = new System.Windows.Forms.Button();
			this.boxConnections = new System.Windows.Forms.CheckedListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonAddConnection = new System.Windows.Forms.Button();
			this.textConnection = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tabProcs = new System.Windows.Forms.TabPage();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.listProcs = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.tabOptions.SuspendLayout();
			this.tabConnections.SuspendLayout();
			this.tabProcs.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabOptions
			// 
			this.tabOptions.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.tabConnections,
																					 this.tabProcs});
			this.tabOptions.Location = new System.Drawing.Point(8, 8);
			this.tabOptions.Name = "tabOptions";
			this.tabOptions.SelectedIndex = 0;
			this.tabOptions.Size = new System.Drawing.Size(402, 208);
			this.tabOptions.TabIndex = 0;
			// 
			// tabConnections
			// 
			this.tabConnections.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.buttonRemoveConnection,
																						 this.boxConnections,
																						 this.label3,
																						 this.buttonAddConnection,
																						 this.textConnection,
																						 this.label2});
			this.tabConnections.Location = new System.Drawing.Point(4, 22);
			this.tabConnections.Name = "tabConnections";
			this.tabConnections.Size = new System.Drawing.Size(394, 182);
			this.tabConnections.TabIndex = 1;
			this.tabConnections.Text = "Connections";
			// 
			// buttonRemoveConnection
			// 
			this.buttonRemoveConnection.Enabled = false;
			this.buttonRemoveConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemoveConnection.Location = new System.Drawing.Point(309, 150);
			this.buttonRemoveConnection.Name = "buttonRemoveConnection";
			this.buttonRemoveConnection.TabIndex = 5;
			this.buttonRemoveConnection.Text = "&Remove";
			this.buttonRemoveConnection.Click += new System.EventHandler(this.buttonRemoveConnection_Click);
			// 
			// boxConnections
			// 
			this.boxConnections.IntegralHeight = false;
			this.boxConnections.Location = new System.Drawing.Point(8, 50);
			this.boxConnections.Name = "boxConnections";
			this.boxConnections.Size = new System.Drawing.Size(376, 94);
			this.boxConnections.TabIndex = 4;
			this.boxConnections.SelectedValueChanged += new System.EventHandler(this.boxConnections_SelectedValueChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "&Connections:";
			// 
			// buttonAddConnection
			// 
			this.buttonAddConnection.Enabled = false;
			this.buttonAddConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAddConnection.Location = new System.Drawing.Point(288, 8);
			this.buttonAddConnection.Name = "buttonAddConnection";
			this.buttonAddConnection.Size = new System.Drawing.Size(64, 23);
			this.buttonAddConnection.TabIndex = 2;
			this.buttonAddConnection.Text = "&Add";
			this.buttonAddConnection.Click += new System.EventHandler(this.buttonAddConnection_Click);
			// 
			// textConnection
			// 
			this.textConnection.Location = new System.Drawing.Point(104, 8);
			this.textConnection.Name = "textConnection";
			this.textConnection.Size = new System.Drawing.Size(176, 20);
			this.textConnection.TabIndex = 1;
			this.textConnection.Text = "";
			this.textConnection.TextChanged += new System.EventHandler(this.textConnection_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "&New connection:";
			// 
			// tabProcs
			// 
			this.tabProcs.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.buttonRemove,
																					this.buttonAdd,
																					this.label1,
																					this.listProcs});
			this.tabProcs.Location = new System.Drawing.Point(4, 22);
			this.tabProcs.Name = "tabProcs";
			this.tabProcs.Size = new System.Drawing.Size(394, 182);
			this.tabProcs.TabIndex = 0;
			this.tabProcs.Text = "Procedures";
			// 
			// buttonRemove
			// 
			this.buttonRemove.Enabled = false;
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(309, 150);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 3;
			this.buttonRemove.Text = "&Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAdd
			// 
			this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAdd.Location = new System.Drawing.Point(228, 150);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TabIndex = 2;
			this.buttonAdd.Text = "&Add...";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Procedure filter files:";
			// 
			// listProcs
			// 
			this.listProcs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1});
			this.listProcs.FullRowSelect = true;
			this.listProcs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listProcs.HideSelection = false;
			this.listProcs.Location = new System.Drawing.Point(8, 24);
			this.listProcs.Name = "listProcs";
			this.listProcs.Size = new System.Drawing.Size(376, 120);
			this.listProcs.TabIndex = 1;
			this.listProcs.View = System.Windows.Forms.View.Details;
			this.listProcs.SelectedIndexChanged += new System.EventHandler(this.listProcs_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Files";
			this.columnHeader1.Width = 300;
			// 
			// buttonOK
			// 
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(254, 224);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(335, 224);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// Options1Dlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(418, 253);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonCancel,
																		  this.buttonOK,
																		  this.tabOptions});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Options1Dlg";
			this.Text = "Options";
			this.tabOptions.ResumeLayout(false);
			this.tabConnections.ResumeLayout(false);
			this.tabProcs.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog filedlg = new OpenFileDialog();
			filedlg.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			// FilterIndex counts from 1, so the xml filter is selected first. Unlike connections,
			// duplicate paths are not rejected.
			filedlg.FilterIndex = 1;
			if (filedlg.ShowDialog() == DialogResult.OK){
				listProcs.Items.Add(filedlg.FileName);
			}
		}

		// Creates the registry item that causes the local computer to be added to the
		//  Connections list
		public static void AddLocalComputerToConnections()
		{
			// CreateSubKey opens the key or creates it. Writing C0 replaces any existing first
			// connection with the local machine name, which has no '!' prefix and so is active.
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(m_regkeyName);
			Microsoft.Win32.RegistryKey cons = k.CreateSubKey(m_regkeyConnections);
			cons.SetValue("C0", Environment.MachineName);
			cons.Close();
			k.Close();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(m_regkeyName);
			// Deleting before recreating removes stale values: with three saved files and now two,
			// File2 would otherwise survive. Passing false avoids an exception when the subkey is
			// absent.
			k.DeleteSubKey(m_regkeyProcFiles, false);
			Microsoft.Win32.RegistryKey files = k.CreateSubKey(m_regkeyProcFiles);
			for (int i=0; i<listProcs.Items.Count; i++){
				string valueName = string.Format("File{0}", i);
				files.SetValue(valueName, listProcs.Items[i].Text);
			}
			files.Close();
			k.DeleteSubKey(m_regkeyConnections, false);
			Microsoft.Win32.RegistryKey cons = k.CreateSubKey(m_regkeyConnections);
			for (int i=0; i<boxConnections.Items.Count; i++){
				string valueName = string.Format("C{0}", i);
				string s;
				if (boxConnections.GetItemChecked(i)){
					s = boxConnections.Items[i].ToString();
				}
				else{
					// GetTraceConnections reads this '!' prefix as inactive.
					s = "!" + boxConnections.Items[i].ToString();
				}
				cons.SetValue(valueName, s);
			}
			cons.Close();
			k.Close();
			// Setting DialogResult closes the modal dialog with that result.
			DialogResult = DialogResult.OK;
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection sel_items = listProcs.SelectedItems;
			if (sel_items.Count == 0){
				return;
			}
			int index = sel_items[0].Index;
			listProcs.Items.Remove(sel_items[0]);
			if (listProcs.Items.Count == 0){
				return;
			}
			// Keeps a selection next to the removed row: removing index 2 of 3 leaves two items,
			// so index 1 is selected.
			if (index >= listProcs.Items.Count){
				index--;
			}
			listProcs.Items[index].Selected = true;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;		
		}

		private void textConnection_TextChanged(object sender, System.EventArgs e)
		{
			// Only empty text disables Add, so whitespace-only input can still be added.
			buttonAddConnection.Enabled = (textConnection.Text.Length != 0);
		}

		private void buttonAddConnection_Click(object sender, System.EventArgs e)
		{
			// Names are stored upper-cased, and an exact match already in the list is rejected
			// with an error.
			string s = textConnection.Text.ToUpper();

			// Check that connection is not already in the list.
			if (boxConnections.FindStringExact(s) != -1){
				MainForm.ShowError(string.Format("'{0}' is already in the list of connections.", s));

				return;
			}
			boxConnections.Items.Add(s, CheckState.Checked);
		}

		private void buttonRemoveConnection_Click(object sender, System.EventArgs e)
		{
			int n = boxConnections.SelectedIndex;
			if (n == -1){
				return;
			}
			boxConnections.Items.RemoveAt(n);
			// Removing the last row moves the selection one step back. Removing the only row makes
			// n -1, which leaves nothing selected and lets the selection handler disable Remove.
			if (boxConnections.Items.Count <= n){
                n--;
			}
			if (n >= 0){
				boxConnections.SelectedIndex = n;
			}
		}

		private void boxConnections_SelectedValueChanged(object sender, System.EventArgs e)
		{
			buttonRemoveConnection.Enabled = (boxConnections.SelectedIndex != -1);
		}

		private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void listProcs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Remove is enabled only while a file row is selected.
			buttonRemove.Enabled = (listProcs.SelectedItems.Count != 0);
		}
	}
}
