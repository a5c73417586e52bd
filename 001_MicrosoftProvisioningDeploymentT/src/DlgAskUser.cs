/*
 * Modal prompt driven by a UiInfo. It shows either a custom prompt string or one looked up from
 * the prompt enum, and may collect a text or password answer. When the user closes it, the answer
 * and a canceled flag are written into the stored info.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.Provisioning.DeploymentTool.Engine ;

	public class DlgAskUser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPrompt;
		private System.Windows.Forms.TextBox edtAnswer;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private UiInfo info ;

		public DlgAskUser( UiInfo info )
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Get prompt, either use the override string, or the enum string
			if ( info.prompt == UiPrompt.CustomString )
			{
				lblPrompt.Text = info.promptString ;
			}
			else
			{
				lblPrompt.Text = Strings.UiPrompt( info.prompt ) ;
			}

			this.Text = info.caption ;
			// A null answer marks a plain notification with no input, and btnOK then leaves the
			// answer null.
			if ( info.answer == null )
			{
				// Just a notification dialog
				edtAnswer.Visible = false ;
				edtAnswer.Enabled = false ;
			}
			else
			{
				// Get a text response 
				edtAnswer.Text = info.answer ;
				edtAnswer.SelectAll() ;
			}
			edtAnswer.Focus() ;

			if ( info.cancelEnabled == false )
			{
				btnCancel.Enabled = false ;
				btnCancel.Visible = false ;
				this.ControlBox = false ;
				// Centres OK once Cancel is hidden. With a form Width of 384 and a 75-pixel
				// button, X = 192 - 37 = 155.
				this.btnOK.Location = new Point(this.Width/2-btnOK.Width/2, btnOK.Location.Y) ;
			}
			if ( info.password == true )
			{
				// Password mode forces a single line, because the designer makes the box
				// multiline.
				edtAnswer.Multiline = false ;
				edtAnswer.PasswordChar = '*' ;
			}
			this.info = info ;
		}
	

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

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
		private void InitializeComponent()
		{
			this.lblPrompt = new System.Windows.Forms.Label();
			this.edtAnswer = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPrompt
			// 
			this.lblPrompt.Location = new System.Drawing.Point(16, 24);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new System.Drawing.Size(344, 88);
			this.lblPrompt.TabIndex = 0;
			this.lblPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// edtAnswer
			// 
			this.edtAnswer.Location = new System.Drawing.Point(16, 128);
			this.edtAnswer.Multiline = true ;
			this.edtAnswer.Name = "edtAnswer";
			this.edtAnswer.Size = new System.Drawing.Size(344, 24);
			this.edtAnswer.TabIndex = 1;
			this.edtAnswer.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(80, 168);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(224, 168);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// DlgAskUser
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(378, 207);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.edtAnswer);
			this.Controls.Add(this.lblPrompt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgAskUser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DlgAskUser_FormClosed);
			this.ResumeLayout(false);

		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if ( info.answer != null )
			{
				info.answer = edtAnswer.Text ;
			}

			DialogResult = DialogResult.OK ;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel sets the flag here, and FormClosed would set it again because the result is
			// not OK.
			info.canceled = true ;
			DialogResult = DialogResult.Cancel ;
		}

		private void DlgAskUser_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// A close by the title-bar box is a cancel too.
			if ( DialogResult != DialogResult.OK )
			{
				info.canceled = true ;
			}
		}
	}
}
