/*
 * Small modal form that, while loading, marks either one entity or the entities of a requirement
 * for the Verify action, then closes itself with OK. Built with neither, it closes with Cancel.
 * For a namespace or core requirement, only the first entity of the matching kind that offers
 * Verify is marked. For any other requirement, each entity listing Verify among its available
 * actions is marked.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.Provisioning.DeploymentTool.Engine ;
	using Action = Microsoft.Provisioning.DeploymentTool.Engine.Action ;


	public class DlgActionVerify : System.Windows.Forms.Form
	{
		private Label lblVerifying;
	
	
		private Entity entity ;
		private Requirement requirement ;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DlgActionVerify()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		public DlgActionVerify( Entity entity ) : this()
		{
			this.requirement = null ;
			this.entity = entity ;
		}

		public DlgActionVerify( Requirement requirement ) : this()
		{
			this.requirement = requirement ;
			this.entity = null ;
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

		private void InitializeComponent()
		{
			this.lblVerifying = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblVerifying
			// 
			this.lblVerifying.Location = new System.Drawing.Point(9, 56);
			this.lblVerifying.Name = "lblVerifying";
			this.lblVerifying.Size = new System.Drawing.Size(360, 16);
			this.lblVerifying.TabIndex = 0;
			this.lblVerifying.Text = "Verifying...";
			this.lblVerifying.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// DlgActionVerify
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(378, 122);
			this.ControlBox = false;
			this.Controls.Add(this.lblVerifying);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgActionVerify";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);

		}


		private void OnLoad(object sender, System.EventArgs e)
		{
			DialogResult result = DialogResult.Cancel ;

			if ( entity != null || requirement != null )
			{
				// The form is shown and repainted first so the Verifying label is visible while
				// the entities are marked.
				Show() ;
				Update() ;

				if ( requirement != null )
				{
					// Now, customers request that for SSB and RTC, only VERIFY one instance
					if ( requirement is MpfNamespaceRequirement )
					{
						VerifyFirstNamespaceEntity(requirement) ;
					}
					else if ( MpfCore.CoreRequirements.Contains(requirement) )
					{
						VerifyFirstCoreEntity(requirement) ;
					}
					else
					{
						foreach ( Entity item in requirement.Entities )
						{
							if ( Array.IndexOf( item.AvailableActions, Action.Verify) != -1 )
							{
								item.Action = Action.Verify ;
							}
						}
					}
				}
				else
				{
					// A single entity is marked without checking its available actions.
					entity.Action = Action.Verify ;
				}
				
				result = DialogResult.OK ;
			}

			// Setting DialogResult during Load ends the modal loop, so the form closes as soon as
			// the marking is done.
			DialogResult = result ;
		}

		// Only Verify the first available namespace entity
		private void VerifyFirstNamespaceEntity( Requirement requirement )
		{
			foreach ( Entity e in requirement.Entities )
			{ 
				if ( e is MpfNamespaceEntity )
				{
					if ( Array.IndexOf( e.AvailableActions, Action.Verify) != -1 )
					{
						e.Action = Action.Verify ;		// done
						return ;
					}
				}
			}
		}
		/// <summary>
		/// Same search as VerifyFirstNamespaceEntity, but for core entities. If none offers Verify,
		/// nothing is marked.
		/// </summary>
		private void VerifyFirstCoreEntity( Requirement requirement )
		{
			foreach ( Entity e in requirement.Entities )
			{ 
				if ( e is MpfCoreEntity )
				{
					if ( Array.IndexOf( e.AvailableActions, Action.Verify) != -1 )
					{
						e.Action = Action.Verify ;		// done
						return ;
					}
				}
			}
		}
	}
}
