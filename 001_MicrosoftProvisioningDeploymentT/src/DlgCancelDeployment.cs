/*
 * Confirmation form shown during a deployment. Cancel Deployment records Confirmed and returns
 * Yes, Continue records Denied and returns No, and CancelState stays Waiting until one of them is
 * clicked.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms ;
	using Microsoft.Provisioning.DeploymentTool.Engine ;

	public class DlgCancelDeployment : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;

		public enum CancelStates{Waiting, Confirmed, Denied} ;
		private CancelStates cancelState = CancelStates.Waiting ;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DlgCancelDeployment()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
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

		private System.Windows.Forms.Label lblConfirm;
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.lblConfirm = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnYes
			// 
			this.btnYes.Location = new System.Drawing.Point(160, 136);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(112, 23);
			this.btnYes.TabIndex = 1;
			this.btnYes.Text = "Cancel Deployment";
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnNo.Location = new System.Drawing.Point(48, 136);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(88, 23);
			this.btnNo.TabIndex = 0;
			this.btnNo.Text = "&Continue";
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// lblConfirm
			// 
			this.lblConfirm.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblConfirm.Location = new System.Drawing.Point(17, 8);
			this.lblConfirm.Name = "lblConfirm";
			this.lblConfirm.Size = new System.Drawing.Size(296, 112);
			this.lblConfirm.TabIndex = 2;
			this.lblConfirm.Text = "Are you sure you want to cancel deployment?\r\n\r\nCancelling will leave your system" +
				" partially installed and you will have to run the Deployment Tool at a later tim" +
				"e to complete the installation.\r\n\r\nTo complete the deployment now click \"Cont" +
				"inue\". If you are sure you want to cancel deployment after the completion of the" +
				" current action click \"Cancel Deployment\".";
			// 
			// DlgCancelDeployment
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnNo;
			this.ClientSize = new System.Drawing.Size(330, 199);
			this.ControlBox = false;
			this.Controls.Add(this.lblConfirm);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgCancelDeployment";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Cancel Deployment";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			cancelState = CancelStates.Confirmed ;
			DialogResult = DialogResult.Yes ;
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			cancelState = CancelStates.Denied ;
			// This overrides the designer's Cancel result on btnNo, so both Continue and Escape
			// (through CancelButton) end with No.
			DialogResult = DialogResult.No ;
		}

		/// <summary>
		/// The form has no control box, so the two buttons are the usual ways to close it and set
		/// this state.
		/// </summary>
		public CancelStates CancelState { get { return cancelState ; } }
	}
}
