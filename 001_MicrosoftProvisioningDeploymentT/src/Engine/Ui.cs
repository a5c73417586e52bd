/*
 * Switches the pointer to the wait cursor and back, and shows an exception's message in an error
 * box captioned with its type name.
 */
namespace Microsoft.Provisioning.DeploymentTool.Engine
{
	using System ;
	using System.Windows.Forms ;

	public class Events
	{
		public static void BeginHourglass()
		{
			Cursor.Current = Cursors.WaitCursor ;
		}

		public static void EndHourglass()
		{
			Cursor.Current = Cursors.Default ;
		}
	}

	public class ErrorBox
	{
		public static void Show( Exception ex )
		{
			MessageBox.Show( ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error ) ;
		}
	}
}
