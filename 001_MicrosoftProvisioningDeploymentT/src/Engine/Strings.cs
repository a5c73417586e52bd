/*
 * Holds the English text of the tool's warnings, dialog captions and prompts. The methods build
 * that text from actions, entities, names and target types, using each enum value's name as
 * written.
 */
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	public class Strings
	{
		public static string WarnAdmin { get { return "You are not a member of Domain Admins. Deploying may fail without domain admin rights.\r\n\r\nDo you want to go on?" ; } }
		public static string WarnAdminCaption { get { return "Domain Admin Rights" ; } }
		public static string UnhandledException { get { return "An unexpected error ended the Deployment Tool." ; } }
		public static string UnhandledExceptionCaption { get { return "Deployment Tool Error" ; } }

		public static string EntityDependenciesCaption( Action action, Entity entity )
		{
			// The action's name starts the caption: Deploy with an entity of requirement X on S
			// gives "Deploy X on S".
			return action + " " + entity.FullDisplayName ;
		}

		public static string EntityDependenciesPrompt( string name )
		{
			return "These components are related to " + name + " and are not marked for the same action:" ;
		}

		public static string ActionAll( Action action )
		{
			return action + " All" ;
		}

		public static string RequirementDependenciesActionPrompt( Action action )
		{
			return "These components will be marked for " + action + ":" ;
		}

		public static string RequirementDependenciesPrompt()
		{
			return "These related components are not marked for the same action:" ;
		}

		/// <summary>
		/// 1 means SQL server and every other value means file server, as DlgServerBrowser passes
		/// them.
		/// </summary>
		public static string ServerAdderCaption( int serverType )
		{
			return ( serverType == 1 ) ? "Add SQL Server" : "Add File Server" ;
		}

		public static string ServerAdderLabel( int serverType )
		{
			return ( serverType == 1 ) ? "SQL Server Name" : "File Server Name" ;
		}

		public static string ServerNameEmpty( TargetType targetType )
		{
			return "Type the name of a " + ServerKind( targetType ) + "." ;
		}

		public static string ServerNameInvalid( string name, TargetType targetType )
		{
			return name + " is not a known " + ServerKind( targetType ) + "." ;
		}

		public static string UiPrompt( UiPrompt prompt )
		{
			// The enum is qualified through Engine because inside this class the name UiPrompt
			// finds this method.
			switch ( prompt )
			{
				case Engine.UiPrompt.AccountPassword: return "Type the password of the account this component runs under." ;
				case Engine.UiPrompt.VerifyFailed: return "Verification failed: the component is not installed on this server." ;
			}
			// CustomString and any other value give empty text; such questions carry their text in
			// UiInfo.promptString.
			return string.Empty ;
		}

		private static string ServerKind( TargetType targetType )
		{
			return ( targetType == TargetType.SQlServer ) ? "SQL server" : "file server" ;
		}
	}
}
