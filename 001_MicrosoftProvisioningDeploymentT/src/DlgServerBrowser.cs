/*
 * Shows the servers of one target type, from ActiveDirectory.GetAllComputers for file servers or
 * SqlLocator.GetServers for SQL servers, in a list that allows one pick or several. OK or a
 * double-click copies the selection into ServerNames and ends the dialog. With nothing picked it
 * ends as Cancel and ServerNames is empty.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Provisioning.DeploymentTool.Engine ;

	/// <summary>
	/// Lists the file servers (computers) or SQL servers found; OK returns the picked ones.
	/// </summary>
	public class DlgServerBrowser : System.Windows.Forms.Form
	{
		private ListBox lstServers;
		private Button btnOK;
		private Button btnCancel;
		private string[] servernames = new string[0] ;

		public string[] ServerNames { get { return servernames ; } }

		public DlgServerBrowser( TargetType targetType, bool multiple )
		{
			InitializeComponent();

			// ServerAdderCaption reads 1 as SQL server and any other value as file server.
			this.Text = Strings.ServerAdderCaption( targetType == TargetType.SQlServer ? 1 : 0 ) ;
			lstServers.SelectionMode = multiple ? SelectionMode.MultiExtended : SelectionMode.One ;
			lstServers.Items.AddRange( targetType == TargetType.FileServer ? ActiveDirectory.GetAllComputers() : SqlLocator.GetServers() ) ;
		}

		private void InitializeComponent()
		{
			this.lstServers = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstServers
			// 
			this.lstServers.Location = new System.Drawing.Point(8, 8);
			this.lstServers.Name = "lstServers";
			this.lstServers.Size = new System.Drawing.Size(280, 160);
			this.lstServers.TabIndex = 0;
			this.lstServers.DoubleClick += new System.EventHandler(this.btnOK_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(63, 180);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(159, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// DlgServerBrowser
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(296, 216);
			this.Controls.Add(this.lstServers);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgServerBrowser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			servernames = new string[lstServers.SelectedItems.Count] ;
			lstServers.SelectedItems.CopyTo( servernames, 0 ) ;
			DialogResult = ( servernames.Length > 0 ) ? DialogResult.OK : DialogResult.Cancel ;
		}
	}
}
