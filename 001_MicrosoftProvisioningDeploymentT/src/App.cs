/*
 * Entry point of the tool. It records the current logon, user, domain and machine names in static
 * fields and warns a user who is not a domain admin before opening the main form. Any exception
 * that escapes the main form's message loop becomes an error report.
 */
namespace Microsoft.Provisioning.DeploymentTool
{
	using System ;
	using System.Windows.Forms ;
	using Microsoft.Provisioning.DeploymentTool.Engine ;
	using Microsoft.Win32 ;
	using System.Security.Principal ; 

	public class App
	{
		private static string logonname = string.Empty ;
		private static string username = string.Empty ;
		private static string userdomain = string.Empty ;
		private static string machinename = string.Empty ;

		private static void InitApp()
		{
			logonname = WindowsIdentity.GetCurrent().Name ;

			string[] ids = logonname.Split(new char[]{'\\'}) ;

			if ( ids.Length > 1 )
			{
				userdomain = ids[0] ;
				username = ids[1] ;
			}
			else
			{
				username = ids[0] ;
			}
			
			machinename = Environment.MachineName ;
		}
		
		public static string LogonName { get { return logonname ; } }
		public static string UserName  { get { return username ; } }
		public static string UserDomain  { get { return userdomain ; } }
		public static string MachineName { get { return machinename ; } }
		

		[STAThread]
		static void Main() 
		{
			try
			{
				InitApp() ;

				if ( !ActiveDirectory.UserIsDomainAdmin() )
				{
					// Button2 makes No the default, so pressing Enter exits without opening the
					// main form.
					DialogResult result = MessageBox.Show(	Strings.WarnAdmin, 
															Strings.WarnAdminCaption, 
															MessageBoxButtons.YesNo, 
															MessageBoxIcon.Warning, 
															MessageBoxDefaultButton.Button2 ) ;
					if ( result != DialogResult.Yes )
					{
						return ;
					}
				}

				Application.Run  ( new MainForm() ) ;
			}
			catch ( Exception ex )
			{
				// Ends any busy cursor left by the failed operation before the error is shown.
				Events.EndHourglass() ;
				ErrorBox.Show(ex) ;
				MessageBox.Show ( Strings.UnhandledException, 
								  Strings.UnhandledExceptionCaption ) ;
			}
		}
	}
}
