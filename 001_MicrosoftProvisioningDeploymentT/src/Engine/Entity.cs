/*
 * Models one catalog requirement placed on one server, holding whether it is installed there and
 * the action the user marked. The dependency views walk the requirement's DependsOn or Dependents
 * list and gather the related requirements' entities on every server, optionally only the
 * uninstalled or only the installed ones. Execute carries out the mark through TargetServers,
 * using the UiHandler for a password or a failed-verify notice, then clears the mark and refreshes
 * the state.
 */
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	using System.Collections ;

	/// <summary>
	/// A read-only view over an ArrayList; Contains compares references, since Entity does not
	/// override Equals.
	/// </summary>
	public class EntityReadOnlyArrayList : IEnumerable
	{
		protected ArrayList list = new ArrayList() ;

		public int Count { get { return list.Count ; } }
		public Entity this[ int index ] { get { return (Entity)list[index] ; } }
		public bool Contains( Entity entity ) { return list.Contains( entity ) ; }
		public IEnumerator GetEnumerator() { return list.GetEnumerator() ; }
	}

	public class EntityArrayList : EntityReadOnlyArrayList
	{
		public void Add( Entity entity ) { list.Add( entity ) ; }
	}

	public class EntityState
	{
		private bool installed ;
		public bool Installed { get { return installed ; } }
		/// <summary>
		/// Internal, so only this assembly writes the flag; Entity.Refresh sets it.
		/// </summary>
		internal void Set( bool installed ) { this.installed = installed ; }
	}

	/// <summary>
	/// One requirement on one server.
	/// </summary>
	public class Entity
	{
		private Requirement requirement ;
		private string server ;
		private Action action = Action.None ;
		private EntityState state = new EntityState() ;

		internal Entity( Requirement requirement, string server )
		{
			this.requirement = requirement ;
			this.server = server ;
		}

		public Requirement Requirement { get { return requirement ; } }
		public string Server { get { return server ; } }
		public string FullDisplayName { get { return requirement.Name + " on " + server ; } }
		public EntityState State { get { return state ; } }
		public Action Action { get { return action ; } set { action = value ; } }

		public Action[] AvailableActions
		{
			get
			{
				// Installed entities offer undeploy, redeploy, modify and verify, and uninstalled
				// ones only deploy; None clears a mark.
				return state.Installed ? new Action[]{ Action.None, Action.Undeploy, Action.Redeploy, Action.Modify, Action.Verify }
									   : new Action[]{ Action.None, Action.Deploy } ;
			}
		}

		public EntityReadOnlyArrayList DependsOn { get { return Collect( requirement.DependsOn, false, false ) ; } }
		public EntityReadOnlyArrayList Dependents { get { return Collect( requirement.Dependents, false, false ) ; } }
		// What a deploy needs first that is not installed, and what an undeploy leaves behind that still is.
		public EntityReadOnlyArrayList AffectedDependsOn { get { return Collect( requirement.DependsOn, true, false ) ; } }
		public EntityReadOnlyArrayList AffectedDependents { get { return Collect( requirement.Dependents, true, true ) ; } }

		/// <summary>
		/// Unfiltered, every entity of each listed requirement is taken; filtered, only those whose
		/// Installed equals installed. Entities on all servers are gathered, not only those on this
		/// entity's server.
		/// </summary>
		private static EntityArrayList Collect( ArrayList requirements, bool filter, bool installed )
		{
			EntityArrayList result = new EntityArrayList() ;
			foreach ( Requirement r in requirements )
			{
				foreach ( Entity e in r.Entities )
				{
					if ( !filter || e.State.Installed == installed )
					{
						result.Add( e ) ;
					}
				}
			}
			return result ;
		}

		/// <summary>
		/// Undeploys run first, dependents before what they depend on; then the rest, prerequisites first.
		/// </summary>
		public int RunOrder { get { return ( action == Action.Undeploy ) ? -1 - requirement.Level : requirement.Level ; } }

		public void Refresh()
		{
			state.Set( TargetServers.IsInstalled( server, requirement.Name ) ) ;
		}

		/// <summary>
		/// Carries out the marked action on the target server. False when the user cancelled a question.
		/// </summary>
		public bool Execute( UiHandler ask )
		{
			// Only deploy, redeploy and modify of a requirement that needs an account prompt for
			// the password, and the same flag is passed to Install.
			bool account = requirement.NeedsAccount && ( action == Action.Deploy || action == Action.Redeploy || action == Action.Modify ) ;
			if ( account )
			{
				UiInfo info = new UiInfo() ;
				info.prompt = UiPrompt.AccountPassword ;
				info.caption = FullDisplayName ;
				info.answer = string.Empty ;
				info.password = true ;
				ask( info ) ;
				if ( info.canceled )
				{
					// Returning here runs nothing, leaves the action marked and skips the refresh.
					return false ;
				}
			}

			switch ( action )
			{
				// Modify runs the same Install as Deploy; Redeploy removes and then installs
				// again.
				case Action.Deploy:
				case Action.Modify:
					TargetServers.Install( server, requirement.Name, account ) ;
					break ;
				case Action.Undeploy:
					TargetServers.Remove( server, requirement.Name ) ;
					break ;
				case Action.Redeploy:
					TargetServers.Remove( server, requirement.Name ) ;
					TargetServers.Install( server, requirement.Name, account ) ;
					break ;
				case Action.Verify:
					// A failed verify only informs the user, with Cancel disabled; Execute still
					// returns true.
					if ( !TargetServers.Verify( server, requirement.Name ) )
					{
						UiInfo info = new UiInfo() ;
						info.prompt = UiPrompt.VerifyFailed ;
						info.caption = FullDisplayName ;
						info.cancelEnabled = false ;
						ask( info ) ;
					}
					break ;
			}
			// The mark clears only after the action has returned, so an exception from
			// TargetServers leaves it marked. Action.None matches no case and only refreshes.
			action = Action.None ;
			Refresh() ;
			return true ;
		}
	}

	/// <summary>
	/// Adds nothing to Entity; Requirement.AddServer makes it for kind core, and MpfNamespaceEntity
	/// for kind namespace.
	/// </summary>
	public class MpfCoreEntity : Entity
	{
		internal MpfCoreEntity( Requirement requirement, string server ) : base( requirement, server ) {}
	}

	public class MpfNamespaceEntity : Entity
	{
		internal MpfNamespaceEntity( Requirement requirement, string server ) : base( requirement, server ) {}
	}
}
