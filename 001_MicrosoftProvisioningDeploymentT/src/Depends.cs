namespace Microsoft.Provisioning.DeploymentTool
{
	using System ;
	using System.Text ;
	using Microsoft.Provisioning.DeploymentTool.Engine ;
	using Action = Microsoft.Provisioning.DeploymentTool.Engine.Action ;

	/// <summary>
	/// Collects the entities that an action also touches, plus the caption and prompt that list
	/// them. It works either for one entity or for every entity of a requirement.
	/// </summary>
	public class Depends
	{
		public enum DependencyType
		{
			None		= 0,	// Not a dependency scenario, may have no actions or no dependencies
			DependsOn	= 1,	// Doesn't want to be Deployed, and other entities, that depend upon it, must 
			Dependents  = 2,	// Doesn't want to be Undeployed, and other entities, that it depends upon, must 
		} ;

		/// <summary>
		/// All three properties return the same list. Type says whether it holds dependents or
		/// entities depended on.
		/// </summary>
		public EntityReadOnlyArrayList Dependents { get { return depends ; } }
		public EntityReadOnlyArrayList DependsOn  { get { return depends ; } }
		public EntityReadOnlyArrayList Dependencies { get { return depends ; } }


		private DependencyType 
						type ;
		private Entity 
						entity ;
		private EntityArrayList 
						entities ;
		private EntityArrayList 
						depends ;
		private Action 
						action ;
		private string 
						caption ;
		private string 
						prompt ;

		public Action    Action    { get { return action ; } }
		public string    Caption   { get { return caption ; } }
		public string    Prompt    { get { return prompt ; } }
		public DependencyType    Type { get { return type ; } }
		public EntityReadOnlyArrayList Entities { get { return entities ; } }



		/// <summary>
		/// Only Deploy, Undeploy and Redeploy give a result here; any other action gives null. The
		/// result is never null for these three, even when nothing is related and Prompt stays
		/// empty.
		/// </summary>
		public static Depends Create( Action action, Entity entity )
		{
			if ( action != Action.Deploy && action != Action.Undeploy && action != Action.Redeploy )
			{
				return null ;
			}
			return new Depends(entity, action) ;
		}

		/// <summary>
		/// Returns null for any other action, and also when no entity in the requirement offers the
		/// action.
		/// </summary>
		public static Depends Create( Action action, Requirement requirement )
		{
			if ( action != Action.Deploy && action != Action.Undeploy && action != Action.Modify && action != Action.Verify  )
			{
				return null ;
			}

			Depends depend = new Depends(requirement, action) ;
			return (depend.Entities.Count > 0) ? depend : null ;
		}

		private Depends( Entity entity, Action action )
		{
			this.entity = entity ;
			this.action = action ;
			this.depends = new EntityArrayList() ;

			this.caption = string.Empty ;
			this.prompt = string.Empty ;

			if ( action == Action.Deploy )
			{
				type = DependencyType.DependsOn ;
			}
			else if ( action == Action.Undeploy )
			{
				type = DependencyType.Dependents ;
			}
			else
			{
				// Redeploy counts as Undeploy for an installed entity, so its dependents are
				// affected. For an uninstalled entity it counts as Deploy.
				type = entity.State.Installed ? DependencyType.Dependents : DependencyType.DependsOn ;
			}
			
			caption = Strings.EntityDependenciesCaption( action, entity ) ;
			
			EntityReadOnlyArrayList relatedEntities = ( type == DependencyType.DependsOn ) ? entity.AffectedDependsOn 
																						    : entity.AffectedDependents ;
			foreach ( Entity dependent in relatedEntities )
			{
				// If an Dependent (or subordinant), is also being acted upon, then the action is implied in that action
				// Example: user is deploying something that depends on something else, and you are warned about 
				// dependendcies that you chose not to install. If you chose to install them as well, don't warn
				// about it again
				if ( dependent.Action != action )
				{
					depends.Add( dependent ) ;
				}
			}

			// Prompt stays empty when every related entity already carries the same action.
			if ( depends.Count > 0 )
			{
				StringBuilder sb = new StringBuilder() ;
				sb.Append( Strings.EntityDependenciesPrompt( entity.FullDisplayName ) ) ;
				foreach ( Entity dependent in depends )
				{
					sb.Append("\r\n\t")
						.Append(dependent.FullDisplayName) ;
				}
				prompt = sb.ToString() ;
			}
		}

		private Depends( Requirement requirement, Action action )
		{
			// assume no dependencies
			this.type = DependencyType.None ;
			this.entity = null ;
			this.action = action ;
			this.entities = new EntityArrayList() ;
			this.depends = new EntityArrayList() ;
			this.caption = string.Empty ;
			this.prompt = string.Empty ;

			// Modify and Verify stay None. Their prompt then lists only the entities acted on,
			// with no dependency section.
			if ( action == Action.Deploy )
			{
				type = DependencyType.DependsOn ;
			}
			else if ( action == Action.Undeploy )
			{
				type = DependencyType.Dependents ;
			}

			this.caption = Strings.ActionAll( action ) ;

			// An entity is included only when its AvailableActions holds this action. The break
			// keeps it from being added twice.
			foreach( Entity entity in requirement.Entities )
			{
				// If the however the action can only be a user-requested action based on 
				// AvailableAction, such as Modify.
				foreach( Action availableAction in entity.AvailableActions )
				{
					if ( availableAction == action )
					{
						entities.Add(entity) ;
						break ;
					}
				}
			}

			// Prompt stays empty here, and Create then returns null.
			if ( entities.Count < 1 )
			{
				// no entities available to act upon 
				return ;
			}

			// If there are any dependencies, then create a list of entITIES
			// that are outside of this entities list
			if ( type != DependencyType.None )
			{
				foreach ( Entity entity in entities )
				{
					EntityReadOnlyArrayList pending = ( type == DependencyType.DependsOn ) ? entity.DependsOn : entity.Dependents  ;
					foreach ( Entity dependent in pending )
					{
						// If an Dependent (or subordinant), is already being acted upon, then the action is implied in that action
						// Example: user is deploying something that depends on something else, and you are warned about 
						// dependendcies that you chose not to install. If you chose to install them as well, don't warn
						// about it again
						if ( dependent.Action != action 
							 && !entities.Contains(dependent) 
							 && depends.Contains(dependent) == false )
						{
							depends.Add( dependent ) ;
						}
					}
				}
			}

			// Start My Prompt
			StringBuilder builder = new StringBuilder() ;
			builder.Append( Strings.RequirementDependenciesActionPrompt( action ) ) ;
			foreach ( Entity entity in entities )
			{
				builder.Append("\r\n\t")
					   .Append(entity.FullDisplayName) ;
			}

			if ( depends.Count > 0 )
			{
				builder.Append( "\r\n\r\n" )
					   .Append( Strings.RequirementDependenciesPrompt() ) ;
				
				foreach ( Entity dependent in depends )
				{
					builder.Append("\r\n\t")
						   .Append(dependent.FullDisplayName) ;
				}
			}

			// Done
			prompt = builder.ToString() ;
		}
	}
}
