using System.Drawing;
using System.Windows.Forms;

namespace MpfDbView
{
	public partial class SettingsUi
	{
		// normal state and the designer's frame size (client area 696x502 plus borders and caption)
		public void SetDefault()
		{
			FrameState = FormWindowState.Normal;
			FrameSize  = new Size(704, 536);
		}
	}
}
