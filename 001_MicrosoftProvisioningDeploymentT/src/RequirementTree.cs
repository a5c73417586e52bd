using System.Windows.Forms;

using Microsoft.Provisioning.DeploymentTool.Engine;

namespace Microsoft.Provisioning.DeploymentTool
{
	public class RequirementTree : TreeView
	{
		private TreeNode tnRBD;

		private bool deploying;
		public RequirementTree() : base()
		{
			deploying = false;
			tnRBD = null;
		}

		public bool Deploying
		{
			get { return deploying; }
			set
			{
				deploying = value;
				// Changing deployment state forgets the remembered right-clicked node.
				tnRBD = null;
			}
		}


		public bool AtRightButtonDownNode(MouseEventArgs e)
		{
			return this.AtRightButtonDownNode(e.X, e.Y);
		}

		public bool AtRightButtonDownNode(int x, int y)
		{
			return tnRBD != null && this.GetNodeAt(x, y) == tnRBD;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			// Reset on every press so an earlier right-click never matches; while deploying, the
			// base handler is skipped and the click is ignored.
			this.tnRBD = null;
			if (!deploying) {
				if (e.Button == MouseButtons.Right) {
					this.tnRBD = this.GetNodeAt(e.X, e.Y);
				}
				base.OnMouseDown(e);
			}
		}
	}
}
