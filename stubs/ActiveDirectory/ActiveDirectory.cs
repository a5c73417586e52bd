// Stand-in for Active Directory: the domain's computers and the members of Domain Admins, read from the
// directory file (see DirectoryFile.cs); the current Windows identity (under Mono the Unix user) is the user.
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	using System ;
	using System.Security.Principal ;

	public class ActiveDirectory
	{
		public static bool UserIsDomainAdmin()
		{
			string logon = WindowsIdentity.GetCurrent().Name ;
			string user = logon.Substring( logon.LastIndexOf( '\\' ) + 1 ) ;
			foreach ( string member in DirectoryFile.Section( "Domain Admins" ) )
			{
				if ( string.Compare( member, logon, true ) == 0 || ( member.IndexOf( '\\' ) == -1 && string.Compare( member, user, true ) == 0 ) )
				{
					return true ;
				}
			}
			return false ;
		}

		public static string[] GetAllComputers()
		{
			return Upper( DirectoryFile.Section( "Computers" ) ) ;
		}

		internal static string[] Upper( string[] names )
		{
			for ( int i = 0 ; i < names.Length ; i++ )
			{
				names[i] = names[i].ToUpper() ;
			}
			return names ;
		}
	}
}
