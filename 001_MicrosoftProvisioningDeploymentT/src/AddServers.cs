/*
 * Asks the user for server names of one target type. A name-entry dialog comes first, and if its
 * Browse button was used, a browser dialog follows. The chosen names stay in servernames for
 * ServerNames and ServerName after Get returns.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System.Windows.Forms ;
	using Microsoft.Provisioning.DeploymentTool.Engine ;
	using ActiveDirectory = Microsoft.Provisioning.DeploymentTool.Engine.ActiveDirectory ;

	public class AddServers
	{

		private string[] servernames ;
		public string[] ServerNames { get { return servernames ; } }
		public string   ServerName  { get { return ( servernames.Length > 0 ) ? servernames[0] : string.Empty ;}}

		public AddServers()
		{
			servernames = new string[0] ;
		}
		
		/// <summary>
		/// Each call first discards the previous names, so a Cancel in either dialog returns 0 and
		/// leaves ServerName empty.
		/// </summary>
		public int Get( Form owner, TargetType targetType, bool multiple )
		{
			servernames = new string[0] ;
			DlgAddServer dlg = new DlgAddServer( targetType ) ;
			
			if ( dlg.ShowDialog ( owner ) == DialogResult.OK )
			{
				if (dlg.BrowsePressed)
				{
					DlgServerBrowser browser = new DlgServerBrowser ( targetType, multiple ) ;

					if (browser.ShowDialog ( owner ) == DialogResult.OK )
					{
						servernames = browser.ServerNames ;
					}
				}
				else
				{
					// A typed name has already been checked by DlgAddServer against the known
					// servers, so it is stored as a one-element array.
					servernames = new string[1]{dlg.ServerName} ;
				}
			}

			return (servernames != null) ? servernames.Length : 0 ;
		}
	}
}
