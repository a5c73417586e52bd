// Stand-in for SQL Server discovery on the network: the SQL servers listed in the directory file
// (see DirectoryFile.cs).
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	public class SqlLocator
	{
		public static string[] GetServers()
		{
			return ActiveDirectory.Upper( DirectoryFile.Section( "SqlServers" ) ) ;
		}
	}
}
