/*
 * List box that starts a copy drag of the pressed item, tagged with this list's TargetType, once
 * the left button moves outside a small box around the press point; it accepts only drags with a
 * matching TargetType and cancels drags that leave its form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Provisioning.DeploymentTool.Engine;

namespace Microsoft.Provisioning.DeploymentTool
{
	/// <summary>
	/// .NET Server-specific ListBox wrapper
	/// </summary>
	public class ServerListBox : ListBox
	{
		private Rectangle dragBox;
		private Point screenOffset;
		private int ndxDragItem;

		private TargetType targetType;

		public TargetType TargetType
		{
			get { return targetType; }
			set { targetType = value; }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			int x = e.X;
			int y = e.Y;

			// The box is centred on the press point; with a 4x4 drag size, a press at (10,10)
			// gives a 4x4 box starting at (8,8).
			dragBox = new Rectangle(x - (SystemInformation.DragSize.Width / 2), y - (SystemInformation.DragSize.Height / 2),   SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
			// Negative over empty space, which OnMouseMove checks before dragging.
			ndxDragItem = this.IndexFromPoint(x, y);

			Focus();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// An empty box keeps OnMouseMove from starting a drag after release.
			dragBox = Rectangle.Empty;
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (((e.Button & MouseButtons.Left) == MouseButtons.Left) && dragBox != Rectangle.Empty && ndxDragItem >= 0 && !dragBox.Contains(e.X, e.Y))
			{
				screenOffset = SystemInformation.WorkingArea.Location;
				DoDragDrop(new DragDropData(targetType, Items[ndxDragItem].ToString()), DragDropEffects.Copy);
			}

			base.OnMouseMove(e);
		}

		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
		{
			Form form = this.FindForm();
			// The cursor position is shifted by the working area origin before it is compared with
			// the form's desktop bounds.
			if (Control.MousePosition.X - screenOffset.X < form.DesktopBounds.Left ||
				Control.MousePosition.X - screenOffset.X > form.DesktopBounds.Right ||
				Control.MousePosition.Y - screenOffset.Y < form.DesktopBounds.Top ||
				Control.MousePosition.Y - screenOffset.Y > form.DesktopBounds.Bottom)
			{
				qcdevent.Action = DragAction.Cancel;
			}
			
			base.OnQueryContinueDrag(qcdevent);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			if (drgevent.Data.GetDataPresent(typeof(DragDropData)) && ((DragDropData)drgevent.Data.GetData(typeof(DragDropData))).TargetType == this.TargetType)
			{
				drgevent.Effect = DragDropEffects.Copy;
			}
			else
			{
				drgevent.Effect = DragDropEffects.None;
			}

			base.OnDragOver(drgevent);
		}

	}
}
