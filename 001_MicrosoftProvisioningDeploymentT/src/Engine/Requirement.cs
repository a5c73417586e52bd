/*
 * Reads the component catalog into requirements linked both ways by dependency, each holding one
 * entity per server. Catalog.Load parses every line, resolves the dependency names once all
 * requirements exist, then creates entities for the catalog components that TargetServers reports
 * installed on each server. Level ranks a requirement by its longest prerequisite chain for
 * Entity.RunOrder.
 */
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	using System ;
	using System.Collections ;
	using System.IO ;

	public class Requirement
	{
		private string name ;
		private string kind ;
		private TargetType targetType ;
		private bool needsAccount ;
		private EntityArrayList entities = new EntityArrayList() ;
		/// <summary>
		/// Catalog.Load fills these as mirror images: adding A to B.DependsOn comes with adding B
		/// to A.Dependents.
		/// </summary>
		internal ArrayList DependsOn = new ArrayList() ;
		internal ArrayList Dependents = new ArrayList() ;

		internal Requirement( string name, string kind, TargetType targetType, bool needsAccount )
		{
			this.name = name ;
			this.kind = kind ;
			this.targetType = targetType ;
			this.needsAccount = needsAccount ;
		}

		public string Name { get { return name ; } }
		public TargetType TargetType { get { return targetType ; } }
		public bool NeedsAccount { get { return needsAccount ; } }
		public EntityReadOnlyArrayList Entities { get { return entities ; } }

		public int Level
		{
			get
			{
				// Recomputed on every read: 0 without prerequisites, else one more than the
				// deepest prerequisite. If A has none, B depends on A, and C depends on A and B,
				// the levels are 0, 1 and max(1, 2) = 2. The graph must be acyclic, or the
				// recursion never ends.
				int level = 0 ;
				foreach ( Requirement r in DependsOn )
				{
					level = Math.Max( level, r.Level + 1 ) ;
				}
				return level ;
			}
		}

		/// <summary>
		/// The requirement's entity on the server, made when there is none yet.
		/// </summary>
		public Entity AddServer( string server )
		{
			foreach ( Entity e in entities )
			{
				// Server names match case-insensitively, so SRV1 and srv1 share one entity.
				if ( string.Compare( e.Server, server, true ) == 0 )
				{
					return e ;
				}
			}
			Entity entity = ( kind == "core" ) ? new MpfCoreEntity( this, server )
						  : ( kind == "namespace" ) ? new MpfNamespaceEntity( this, server )
						  : new Entity( this, server ) ;
			entities.Add( entity ) ;
			entity.Refresh() ;
			return entity ;
		}
	}

	public class MpfNamespaceRequirement : Requirement
	{
		internal MpfNamespaceRequirement( string name, TargetType targetType, bool needsAccount ) : base( name, "namespace", targetType, needsAccount ) {}
	}

	public class MpfCore
	{
		private static ArrayList coreRequirements = new ArrayList() ;
		public static ArrayList CoreRequirements { get { return coreRequirements ; } }
	}

	/// <summary>
	/// The requirements of catalog.txt (shipped beside the tool), with an entity for each server
	/// that the deployment targets report them installed on.
	/// </summary>
	public class Catalog
	{
		private ArrayList requirements = new ArrayList() ;
		public ArrayList Requirements { get { return requirements ; } }

		public static Catalog Load()
		{
			Catalog catalog = new Catalog() ;
			// The static core list is shared, so it is cleared before each load.
			MpfCore.CoreRequirements.Clear() ;
			ArrayList depends = new ArrayList() ;
			foreach ( string line in File.ReadAllLines( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "catalog.txt" ) ) )
			{
				// name | kind | target type | account | depends on (comma-separated)
				string[] fields = line.Split( '|' ) ;
				// Comment lines, blank lines and lines with fewer than five fields are skipped.
				if ( line.TrimStart().StartsWith( "#" ) || fields.Length < 5 )
				{
					continue ;
				}
				string kind = fields[1].Trim() ;
				// An unknown target type makes Enum.Parse throw and ends the load; account needs
				// exactly yes after trimming.
				TargetType type = (TargetType)Enum.Parse( typeof(TargetType), fields[2].Trim(), true ) ;
				bool account = fields[3].Trim() == "yes" ;
				Requirement r = ( kind == "namespace" ) ? new MpfNamespaceRequirement( fields[0].Trim(), type, account )
														: new Requirement( fields[0].Trim(), kind, type, account ) ;
				if ( kind == "core" )
				{
					MpfCore.CoreRequirements.Add( r ) ;
				}
				catalog.requirements.Add( r ) ;
				// depends stays parallel to requirements by index, and names are resolved only in
				// the second pass, so a line may name requirements listed after it.
				depends.Add( fields[4] ) ;
			}
			for ( int i = 0 ; i < catalog.requirements.Count ; i++ )
			{
				Requirement r = (Requirement)catalog.requirements[i] ;
				foreach ( string name in ((string)depends[i]).Split( ',' ) )
				{
					Requirement on = catalog.Find( name.Trim() ) ;
					// Names not in the catalog, such as the single empty name of an empty field,
					// are dropped.
					if ( on != null )
					{
						r.DependsOn.Add( on ) ;
						on.Dependents.Add( r ) ;
					}
				}
			}
			foreach ( string server in TargetServers.Servers() )
			{
				foreach ( string name in TargetServers.Installed( server ) )
				{
					Requirement r = catalog.Find( name ) ;
					if ( r != null )
					{
						r.AddServer( server ) ;
					}
				}
			}
			return catalog ;
		}

		public Requirement Find( string name )
		{
			// An exact, case-sensitive match; with duplicate names the first one wins.
			foreach ( Requirement r in requirements )
			{
				if ( r.Name == name )
				{
					return r ;
				}
			}
			return null ;
		}
	}
}
