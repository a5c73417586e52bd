/*
 * Tree view that records the node under a right-button press so callers can test whether a later
 * point is still over it; while Deploying is true, presses are not passed to the base control.
 */
using System.Windows.Forms;

using Microsoft.Provisioning.DeploymentTool.Engine;

namespace Microsoft.Provisioning.DeploymentTool
{
	public class RequirementTree : TreeView
	{
		private TreeNode rightButtonDownNode;

		private bool deploying;
		public RequirementTree() : base()
		{
			deploying = false;
			rightButtonDownNode = null;
		}

		public bool Deploying
		{
			get { return deploying; }
			set
			{
				deploying = value;
				rightButtonDownNode = null;
			}
		}


		public bool AtRightButtonDownNode(MouseEventArgs e)
		{
			return this.AtRightButtonDownNode(e.X, e.Y);
		}

		public bool AtRightButtonDownNode(int x, int y)
		{
			return rightButtonDownNode != null && this.GetNodeAt(x, y) == rightButtonDownNode;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			// Cleared on every press, so a left click or a press over empty space forgets the
			// earlier node.
			this.rightButtonDownNode = null;
			if (!deploying) {
				if (e.Button == MouseButtons.Right) {
					this.rightButtonDownNode = this.GetNodeAt(e.X, e.Y);
				}
				base.OnMouseDown(e);
			}
		}
	}
}
