// Stand-in for Active Directory and SQL Server discovery: reads the plain directory file that the tool's
// .config names as DirectoryFile. Its sections are [Computers], [SqlServers] and [Domain Admins], one name a line.
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	using System ;
	using System.Collections ;
	using System.Configuration ;
	using System.IO ;

	internal class DirectoryFile
	{
		public static string[] Section( string name )
		{
			string path = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DirectoryFile"] ) ;
			ArrayList names = new ArrayList() ;
			bool inside = false ;
			foreach ( string raw in File.ReadAllLines( path ) )
			{
				string line = raw.Trim() ;
				if ( line.StartsWith( "[" ) )
				{
					inside = string.Compare( line, "[" + name + "]", true ) == 0 ;
				}
				else if ( inside && line.Length > 0 && !line.StartsWith( "#" ) )
				{
					names.Add( line ) ;
				}
			}
			return (string[])names.ToArray( typeof(string) ) ;
		}
	}
}
