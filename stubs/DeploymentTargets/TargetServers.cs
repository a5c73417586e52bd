// Stand-in for the deployment targets: the file and SQL servers that the tool installs components on,
// verifies on and removes from. Each server is a file <SERVER>.txt in the folder that the tool's .config
// names as TargetsFolder, one installed requirement a line; every action is added to actions.log there.
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	using System ;
	using System.Collections ;
	using System.Configuration ;
	using System.IO ;

	public class TargetServers
	{
		private static string Folder
		{
			get
			{
				string folder = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["TargetsFolder"] ) ;
				Directory.CreateDirectory( folder ) ;
				return folder ;
			}
		}

		private static string FileOf( string server )
		{
			return Path.Combine( Folder, server.ToUpper() + ".txt" ) ;
		}

		public static string[] Servers()
		{
			string[] files = Directory.GetFiles( Folder, "*.txt" ) ;
			for ( int i = 0 ; i < files.Length ; i++ )
			{
				files[i] = Path.GetFileNameWithoutExtension( files[i] ) ;
			}
			return files ;
		}

		public static string[] Installed( string server )
		{
			ArrayList names = new ArrayList() ;
			if ( File.Exists( FileOf( server ) ) )
			{
				foreach ( string line in File.ReadAllLines( FileOf( server ) ) )
				{
					names.Add( line.Split( '\t' )[0] ) ;
				}
			}
			return (string[])names.ToArray( typeof(string) ) ;
		}

		public static bool IsInstalled( string server, string requirement )
		{
			return Array.IndexOf( Installed( server ), requirement ) != -1 ;
		}

		public static void Install( string server, string requirement, bool account )
		{
			Write( server, requirement, requirement + ( account ? "\taccount set" : "" ) ) ;
			Log( "Install", server, requirement ) ;
		}

		public static void Remove( string server, string requirement )
		{
			Write( server, requirement, null ) ;
			Log( "Remove", server, requirement ) ;
		}

		public static bool Verify( string server, string requirement )
		{
			Log( "Verify", server, requirement ) ;
			return IsInstalled( server, requirement ) ;
		}

		// Rewrites the server's file without the requirement's line, then adds the new line if any.
		private static void Write( string server, string requirement, string line )
		{
			ArrayList lines = new ArrayList() ;
			if ( File.Exists( FileOf( server ) ) )
			{
				foreach ( string old in File.ReadAllLines( FileOf( server ) ) )
				{
					if ( old.Split( '\t' )[0] != requirement )
					{
						lines.Add( old ) ;
					}
				}
			}
			if ( line != null )
			{
				lines.Add( line ) ;
			}
			File.WriteAllLines( FileOf( server ), (string[])lines.ToArray( typeof(string) ) ) ;
		}

		// Each action takes the .config's ActionSeconds (none when unset), as a server's work takes a while,
		// so that a run can be cancelled between actions.
		private static void Log( string what, string server, string requirement )
		{
			System.Threading.Thread.Sleep( 1000 * int.Parse( ConfigurationManager.AppSettings["ActionSeconds"] ?? "0" ) ) ;
			File.AppendAllText( Path.Combine( Folder, "actions.log" ), DateTime.Now.ToString( "s" ) + " " + what + " " + server.ToUpper() + " " + requirement + "\n" ) ;
		}
	}
}
