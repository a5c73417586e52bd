/*
 * Loads the catalog once, fills the file and SQL server pools with every server that already has
 * an entity, and draws the requirements as tree nodes with their entities as children. Selecting a
 * node lists its requirement's servers in lstTarget; dropping a pool server there adds an entity,
 * and right-click menus mark actions after consulting Depends. Every change rebuilds the tree from
 * the catalog objects, and Deploy runs the marked entities sorted by RunOrder.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.Provisioning.DeploymentTool.Engine ;
	using Action = Microsoft.Provisioning.DeploymentTool.Engine.Action ;

	/// <summary>
	/// The catalog's requirements and their entities, a pool of servers for each target type, the
	/// servers of the selected requirement, and Deploy.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private RequirementTree tree;
		private ServerListBox lstTarget;
		private ServerListBox lstFile;
		private ServerListBox lstSql;
		private Button btnAddFile;
		private Button btnAddSql;
		private Button btnDeploy;
		private Catalog catalog ;

		public MainForm()
		{
			InitializeComponent();

			catalog = Catalog.Load() ;
			foreach ( Requirement r in catalog.Requirements )
			{
				foreach ( Entity e in r.Entities )
				{
					AddToPool( r.TargetType, e.Server ) ;
				}
			}
			ShowTree() ;
		}

		private void InitializeComponent()
		{
			this.tree = new RequirementTree();
			this.tree.Name = "tree";
			this.tree.Bounds = new Rectangle(8, 8, 300, 384);
			this.tree.HideSelection = false;
			this.tree.AfterSelect += new TreeViewEventHandler(this.tree_AfterSelect);
			this.tree.MouseUp += new MouseEventHandler(this.tree_MouseUp);
			this.lstTarget = AddList("lstTarget", TargetType.FileServer, "Component's servers", 320, 336);
			this.lstTarget.AllowDrop = true;
			this.lstTarget.DragDrop += new DragEventHandler(this.lstTarget_DragDrop);
			this.lstFile = AddList("lstFile", TargetType.FileServer, "File servers", 480, 130);
			this.lstSql = AddList("lstSql", TargetType.SQlServer, "SQL servers", 480, 130);
			this.lstSql.Top = 216;
			this.btnAddFile = AddButton("btnAddFile", "Add File Server...", 480, 160, new EventHandler(this.btnAddServer_Click));
			this.btnAddSql = AddButton("btnAddSql", "Add SQL Server...", 480, 352, new EventHandler(this.btnAddServer_Click));
			this.btnDeploy = AddButton("btnDeploy", "Deploy", 8, 400, new EventHandler(this.btnDeploy_Click));
			this.Controls.Add(this.tree);
			this.ClientSize = new Size(640, 432);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "Deployment Tool";
		}

		private ServerListBox AddList( string name, TargetType targetType, string caption, int x, int height )
		{
			Label label = new Label() ;
			label.Text = caption ;
			label.Bounds = new Rectangle(x, 8, 150, 16) ;
			ServerListBox list = new ServerListBox() ;
			list.Name = name ;
			list.TargetType = targetType ;
			list.Bounds = new Rectangle(x, 24, 150, height) ;
			list.LocationChanged += delegate { label.Top = list.Top - 16 ; } ;
			this.Controls.Add(label) ;
			this.Controls.Add(list) ;
			return list ;
		}

		private Button AddButton( string name, string text, int x, int y, EventHandler click )
		{
			Button button = new Button() ;
			button.Name = name ;
			button.Text = text ;
			button.Bounds = new Rectangle(x, y, 150, 23) ;
			button.Click += click ;
			this.Controls.Add(button) ;
			return button ;
		}

		private void AddToPool( TargetType targetType, string server )
		{
			ListBox pool = ( targetType == TargetType.SQlServer ) ? lstSql : lstFile ;
			// The pools keep names in upper case, so srv1 and SRV1 become one entry.
			if ( !pool.Items.Contains( server.ToUpper() ) )
			{
				pool.Items.Add( server.ToUpper() ) ;
			}
		}

		private Requirement SelectedRequirement
		{
			get
			{
				TreeNode node = tree.SelectedNode ;
				// Top nodes carry a Requirement and child nodes an Entity, whose requirement is
				// used instead.
				return ( node == null ) ? null : ( node.Tag as Requirement ) ?? ((Entity)node.Tag).Requirement ;
			}
		}

		private void ShowTree()
		{
			// The nodes are rebuilt, so the selection is restored by comparing tags with the
			// catalog objects, which survive the rebuild.
			object selected = ( tree.SelectedNode != null ) ? tree.SelectedNode.Tag : null ;
			tree.BeginUpdate() ;
			tree.Nodes.Clear() ;
			foreach ( Requirement r in catalog.Requirements )
			{
				TreeNode node = tree.Nodes.Add( r.Name ) ;
				node.Tag = r ;
				foreach ( Entity e in r.Entities )
				{
					TreeNode child = node.Nodes.Add( e.Server + ( e.State.Installed ? " (installed)" : "" ) + ( e.Action != Action.None ? " - " + e.Action : "" ) ) ;
					child.Tag = e ;
					if ( e == selected ) tree.SelectedNode = child ;
				}
				if ( r == selected ) tree.SelectedNode = node ;
			}
			tree.ExpandAll() ;
			tree.EndUpdate() ;
			// Called directly so lstTarget follows the tree even when the selection did not
			// change; the handler ignores its arguments.
			tree_AfterSelect( tree, null ) ;
		}

		private void tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			Requirement r = SelectedRequirement ;
			lstTarget.Items.Clear() ;
			if ( r != null )
			{
				lstTarget.TargetType = r.TargetType ;
				foreach ( Entity entity in r.Entities )
				{
					lstTarget.Items.Add( entity.Server ) ;
				}
			}
		}

		private void lstTarget_DragDrop(object sender, DragEventArgs e)
		{
			// ServerListBox.OnDragOver lets only servers of the list's target type get here.
			Requirement r = SelectedRequirement ;
			if ( r != null )
			{
				// A server that is already present, in any letter case, gets its existing entity
				// back, so a second drop adds nothing.
				r.AddServer( ((DragDropData)e.Data.GetData(typeof(DragDropData))).ServerName ) ;
				ShowTree() ;
			}
		}

		private void btnAddServer_Click(object sender, EventArgs e)
		{
			TargetType targetType = ( sender == btnAddSql ) ? TargetType.SQlServer : TargetType.FileServer ;
			AddServers adder = new AddServers() ;
			if ( adder.Get( this, targetType, true ) > 0 )
			{
				foreach ( string name in adder.ServerNames )
				{
					AddToPool( targetType, name ) ;
				}
			}
		}

		private void tree_MouseUp(object sender, MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Right && tree.AtRightButtonDownNode(e) )
			{
				MenuFor( tree.GetNodeAt(e.X, e.Y) ).Show( tree, new Point(e.X, e.Y) ) ;
			}
		}

		// An entity offers its available actions; a requirement those that some entity of it offers.
		private ContextMenu MenuFor( TreeNode node )
		{
			ContextMenu menu = new ContextMenu() ;
			Entity entity = node.Tag as Entity ;
			Requirement requirement = node.Tag as Requirement ;
			Action[] actions = ( entity != null ) ? entity.AvailableActions : new Action[]{ Action.Deploy, Action.Undeploy, Action.Modify, Action.Verify } ;
			foreach ( Action action in actions )
			{
				// Each delegate needs its own copy; a captured loop variable could leave every
				// menu item marking the last action.
				Action a = action ;
				if ( entity != null )
				{
					menu.MenuItems.Add( a.ToString(), delegate { MarkEntity( entity, a ) ; } ) ;
				}
				else if ( Depends.Create( a, requirement ) != null )
				{
					menu.MenuItems.Add( a.ToString(), delegate { MarkRequirement( requirement, a ) ; } ) ;
				}
			}
			return menu ;
		}

		private void MarkEntity( Entity entity, Action action )
		{
			// Verify marks nothing; it opens the verify dialog at once and then redraws the tree.
			if ( action == Action.Verify )
			{
				new DlgActionVerify( entity ).ShowDialog( this ) ;
			}
			else
			{
				Depends depends = Depends.Create( action, entity ) ;
				// An entity is marked without asking when Depends returns null or an empty prompt;
				// a cancel leaves its mark unchanged.
				if ( depends != null && depends.Prompt.Length > 0 && !Ask( depends.Caption, depends.Prompt ) )
				{
					return ;
				}
				entity.Action = action ;
			}
			ShowTree() ;
		}

		private void MarkRequirement( Requirement requirement, Action action )
		{
			if ( action == Action.Verify )
			{
				new DlgActionVerify( requirement ).ShowDialog( this ) ;
			}
			else
			{
				Depends depends = Depends.Create( action, requirement ) ;
				// For a requirement, null from Depends means there is nothing to mark, and the
				// user is always asked before depends.Entities are marked.
				if ( depends == null || !Ask( depends.Caption, depends.Prompt ) )
				{
					return ;
				}
				foreach ( Entity entity in depends.Entities )
				{
					entity.Action = action ;
				}
			}
			ShowTree() ;
		}

		private bool Ask( string caption, string prompt )
		{
			UiInfo info = new UiInfo() ;
			info.caption = caption ;
			info.promptString = prompt ;
			AskUser( info ) ;
			return !info.canceled ;
		}

		private void AskUser( UiInfo info )
		{
			// Any result but OK, including closing the dialog, counts as a cancel.
			if ( new DlgAskUser( info ).ShowDialog( this ) != DialogResult.OK )
			{
				info.canceled = true ;
			}
		}

		// Runs every marked action in dependency order; a confirmed cancel stops after the current one.
		private void btnDeploy_Click(object sender, EventArgs e)
		{
			List<Entity> marked = new List<Entity>() ;
			foreach ( Requirement r in catalog.Requirements )
			{
				foreach ( Entity entity in r.Entities )
				{
					if ( entity.Action != Action.None ) marked.Add( entity ) ;
				}
			}
			// Undeploys sort first, deepest level first, then the rest by rising level: undeploys
			// at levels 1 and 0 and deploys at levels 0 and 1 run as -2, -1, 0, 1. List.Sort is
			// unstable, so ties keep no fixed order.
			marked.Sort( delegate( Entity a, Entity b ) { return a.RunOrder.CompareTo( b.RunOrder ) ; } ) ;

			tree.Deploying = true ;
			// DoEvents pumps messages inside the loop, so a disabled button keeps a second press
			// from starting a nested run.
			btnDeploy.Enabled = false ;
			DlgCancelDeployment cancel = new DlgCancelDeployment() ;
			cancel.Location = new Point( this.Right, this.Top ) ;
			cancel.Show( this ) ;
			Engine.Events.BeginHourglass() ;
			try
			{
				foreach ( Entity entity in marked )
				{
					Application.DoEvents() ;
					if ( cancel.CancelState == DlgCancelDeployment.CancelStates.Confirmed )
					{
						break ;
					}
					// Execute's false return after a cancelled password prompt is ignored; that
					// entity stays marked and the loop goes on.
					entity.Execute( new UiHandler( AskUser ) ) ;
					ShowTree() ;
				}
			}
			catch ( Exception ex )
			{
				// The first exception ends the run, and the entity that threw keeps its mark, as
				// do those not yet executed.
				Engine.Events.EndHourglass() ;
				ErrorBox.Show( ex ) ;
			}
			finally
			{
				Engine.Events.EndHourglass() ;
				cancel.Close() ;
				tree.Deploying = false ;
				btnDeploy.Enabled = true ;
				// Redrawn on every exit path, so the tree shows the final marks and states.
				ShowTree() ;
			}
		}
	}
}
