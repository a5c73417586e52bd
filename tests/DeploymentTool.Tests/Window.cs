using System.Linq;
using System.Windows.Forms;
using Microsoft.Provisioning.DeploymentTool;
using Microsoft.Provisioning.DeploymentTool.Engine;

namespace DeploymentTool.Tests
{
	// MainForm as App starts it, driven through its tree, lists, context menu and Deploy.
	static class Window
	{
		public static MainForm Start()
		{
			MainForm main = new MainForm();
			main.Show();
			return main;
		}

		public static TreeNode Node(MainForm main, string requirement, string server = null)
		{
			TreeNode node = Fixture.Get<RequirementTree>(main, "tree").Nodes.Cast<TreeNode>().First(n => n.Text == requirement);
			return server == null ? node : node.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.StartsWith(server));
		}

		public static ServerListBox Select(MainForm main, string requirement)
		{
			Fixture.Get<RequirementTree>(main, "tree").SelectedNode = Node(main, requirement);
			return Fixture.Get<ServerListBox>(main, "lstTarget");
		}

		// What a drop does: the list's DragOver decides, and only an accepted drop lands.
		public static DragDropEffects Drop(ServerListBox list, TargetType targetType, string server)
		{
			DragEventArgs e = new DragEventArgs(new DataObject(new DragDropData(targetType, server)), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			Fixture.Call(list, "OnDragOver", e);
			if (e.Effect != DragDropEffects.None) Fixture.Call(list, "OnDragDrop", e);
			return e.Effect;
		}

		public static void Place(MainForm main, string requirement, TargetType targetType, string server)
		{
			Drop(Select(main, requirement), targetType, server);
		}

		// Picks an item of the node's context menu.
		public static void Mark(MainForm main, TreeNode node, string action)
		{
			ContextMenu menu = (ContextMenu)Fixture.Call(main, "MenuFor", node);
			menu.MenuItems.Cast<MenuItem>().First(i => i.Text == action).PerformClick();
		}

		public static void Deploy(MainForm main)
		{
			Fixture.Get<Button>(main, "btnDeploy").PerformClick();
		}
	}
}
