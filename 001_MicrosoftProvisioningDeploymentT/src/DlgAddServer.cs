/*
 * Dialog that takes one server name for a file-server or SQL Server target. It accepts the name
 * only if it appears in the list of known computers or SQL servers. Instead of a name, the user
 * can close it with OK and BrowsePressed set, so the caller opens a browser. ServerName is read
 * after the dialog returns.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.Provisioning.DeploymentTool.Engine ;
	using ActiveDirectory = Microsoft.Provisioning.DeploymentTool.Engine.ActiveDirectory ;

	public class DlgAddServer : System.Windows.Forms.Form
	{
		private Button btnServerBrowse;
		private TextBox edtServerName;
		private Button btnCancel;
		private Button btnOK;
		private string servername;
		private bool   browse = false ;
		private System.Windows.Forms.Label lblAdd;
		private TargetType targetType ;

		public bool BrowsePressed { get { return browse ; }}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DlgAddServer( TargetType targetType  )
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// 0 selects the file-server wording from Strings and 1 the SQL Server wording. Any
			// other target type throws, so the dialog only supports these two.
			int serverType = 0 ;
			if ( targetType == TargetType.SQlServer )
			{
				serverType = 1 ;
			}
			else if ( targetType == TargetType.FileServer )
			{
				serverType = 0 ;
			}
			else
			{
				throw new Exception("Invalid Target Type") ;
			}

			this.targetType = targetType ;
			this.Text = Strings.ServerAdderCaption( serverType ) ;
			this.lblAdd.Text = Strings.ServerAdderLabel( serverType ) ;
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

		public string ServerName { get { return servername ;}}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnServerBrowse = new System.Windows.Forms.Button();
			this.lblAdd = new System.Windows.Forms.Label();
			this.edtServerName = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnServerBrowse
			// 
			this.btnServerBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnServerBrowse.Location = new System.Drawing.Point(216, 40);
			this.btnServerBrowse.Name = "btnServerBrowse";
			this.btnServerBrowse.Size = new System.Drawing.Size(71, 23);
			this.btnServerBrowse.TabIndex = 2;
			this.btnServerBrowse.Text = "&Browse...";
			this.btnServerBrowse.Click += new System.EventHandler(this.btnServerBrowse_Click);
			// 
			// lblAdd
			// 
			this.lblAdd.Location = new System.Drawing.Point(8, 26);
			this.lblAdd.Name = "lblAdd";
			this.lblAdd.Size = new System.Drawing.Size(168, 16);
			this.lblAdd.TabIndex = 0;
			this.lblAdd.Text = "Server Name";
			// 
			// edtServerName
			// 
			this.edtServerName.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.edtServerName.Location = new System.Drawing.Point(8, 42);
			this.edtServerName.Name = "edtServerName";
			this.edtServerName.Size = new System.Drawing.Size(200, 20);
			this.edtServerName.TabIndex = 1;
			this.edtServerName.Text = "";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(159, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(63, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// DlgAddServer
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(296, 118);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnServerBrowse);
			this.Controls.Add(this.lblAdd);
			this.Controls.Add(this.edtServerName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgAddServer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Server";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnServerBrowse_Click(object sender, System.EventArgs e)
		{
			// ServerName stays unset on this path, and AddServers.Get checks BrowsePressed before
			// reading it.
			browse = true ;
			DialogResult = DialogResult.OK ;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel ;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The trimmed text is written back so the box shows exactly the name being validated.
			servername = edtServerName.Text.Trim() ;
			edtServerName.Text = servername ;

			if ( servername.Length == 0 )
			{
				MessageBox.Show( this,  Strings.ServerNameEmpty( targetType ), Text ) ;
				edtServerName.Focus() ;
				return ;
			}

			string[] names ;

			if ( targetType == TargetType.FileServer )
			{
				names = ActiveDirectory.GetAllComputers() ;
			}
			else
			{
				names = SqlLocator.GetServers() ;
			}

			// Array.IndexOf compares exactly, so typing sql01 (shown as SQL01) is accepted only if
			// the list holds SQL01 spelled identically.
			int index = Array.IndexOf( names, servername.ToUpper() ) ;
			if ( index == -1 )
			{
				MessageBox.Show( this,  Strings.ServerNameInvalid( servername, targetType ), Text ) ;
				edtServerName.SelectAll() ;
				edtServerName.Focus() ;
				return ;
			}


			// btnOK has no designer DialogResult, so the dialog stays open after the failed checks
			// above and closes only here.
			DialogResult = DialogResult.OK ;
		}
	}
}
