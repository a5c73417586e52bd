/*
 * Exercises the viewer's window logic apart from the batch queue: settings saved to the registry
 * on close and restored on the next start, status updates from a worker thread, XML display,
 * filter rows and the column editor. Fresh wipes stored settings first, while Start loads whatever
 * the last close stored, so pairs of Close and Start test what survives a restart. Controls and
 * handlers are reached by name through the Viewer reflection helpers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static MpfDbView.Tests.Viewer;

namespace MpfDbView.Tests
{
	public class ViewerTests
	{
		/// <summary>
		/// The default visible batch columns in order, the baseline after cancel and load-default.
		/// </summary>
		static readonly string[] BatchHeaders = { "Batch ID", "Actions", "Status", "Submitted", "Completed", "Error Code" };

		/// <summary>
		/// Only Setup: these tests do not reseed the databases.
		/// </summary>
		public ViewerTests() { Setup(); }

		[Fact]
		public void StartAndCloseKeepSettingsInTheRegistry()
		{
			MainFrame frame = Fresh();
			Assert.Equal(new[] { "Batch Manager Database", "MFP Audit Database", "Settings" }, Texts(Field<TabControl>(frame, "tabControlMain").TabPages.Cast<TabPage>().Select(p => p.Text)));
			Assert.Equal("100", Field<TextBox>(frame, "textBoxBMPageSize").Text);
			Field<TextBox>(frame, "textBoxBMPageSize").Text = "25";
			Field<CheckBox>(frame, "checkBoxBMAllBatches").Checked = true;
			frame.Size = new Size(900, 700);
			// Closing writes the settings as XML into the registry value read below.
			frame.Close();

			string stored = (string) Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Provisioning\MpfDbView").GetValue("Settings");
			Assert.Contains("<pageSize>25</pageSize>", stored);
			// Start rather than Fresh, so the stored page size, checkbox and window size are
			// loaded.
			frame = Start();
			Assert.Equal("25", Field<TextBox>(frame, "textBoxBMPageSize").Text);
			Assert.True(Field<CheckBox>(frame, "checkBoxBMAllBatches").Checked);
			Assert.Equal(new Size(900, 700), frame.Size);
			frame.Close();
		}

		[Fact]
		public void WorkerThreadsShowStatusAndProgressOnTheFramesThread()
		{
			MainFrame frame = Fresh();
			Exception error = null;
			// Any direct touch of a control from the worker now throws, so the worker's only error
			// should be the abort.
			Control.CheckForIllegalCrossThreadCalls = true;
			Thread worker = new Thread(() =>
			{
				// GetBaseException unwraps the exception that the reflective Call wraps around the
				// handler's own.
				try { frame.ShowStatus("Executing query"); Call(frame, "runProgress"); }
				catch (Exception e) { error = e.GetBaseException(); }
			});
			worker.Start();
			Thread.Sleep(300);
			// The worker is aborted after 300 ms rather than left to finish.
			worker.Abort();
			worker.Join();
			// Reset so later tests on other threads are not affected.
			Control.CheckForIllegalCrossThreadCalls = false;
			// The status text appears only once this thread pumps messages, showing the update was
			// handed to the frame's thread.
			Application.DoEvents();
			Assert.IsType<ThreadAbortException>(error);
			Assert.Equal("Executing query", Field<StatusBarPanel>(frame, "statusBarPanelStatus").Text);
			Assert.Equal("", Field<StatusBarPanel>(frame, "statusBarPanelProgress").Text);
			frame.Close();
		}

		[Fact]
		public void ALongAttributeValueIsShownWhole()
		{
			string value = new string('a', 100) + " " + new string('b', 100) + " " + new string('c', 100);
			string shown = Store.FormatXml("<error code=\"5\" text=\"" + value + "\"/>");
			// Whitespace is stripped from both sides, so wrapping the long value over lines passes
			// but cutting any of it does not.
			Assert.Contains(value.Replace(" ", ""), Regex.Replace(shown, @"\s", ""));
		}

		/// <summary>
		/// Selects the field in the given filter row and runs the row's handler, which setting
		/// SelectedItem from code does not do.
		/// </summary>
		static Control Pick(Filter filter, int row, string field)
		{
			Control filterRow = filter.Controls[row];
			ComboBox fields = (ComboBox) filterRow.Controls[0];
			fields.SelectedItem = fields.Items.Cast<object>().First(i => i.ToString() == field);
			Call(filterRow, "OnFieldSelected", null, EventArgs.Empty);
			return filterRow;
		}

		[Fact]
		public void FilterRowsOfferTheDescribedFieldsAndRefuseBadValues()
		{
			MainFrame frame = Fresh();
			Filter filter = Field<Filter>(frame, "filterBM");
			Assert.Equal(new[] { "", "Batch ID", "Action Count", "Batch Status", "Batch Completed", "Computer Name", "Retry Number", "Next Retry Time", "Action Status", "Action Response" },
				Texts(((ComboBox) filter.Controls[0].Controls[0]).Items));

			Control row = Pick(filter, 0, "Batch Status");
			Assert.Equal(new[] { "is", "is not" }, Texts(((ComboBox) row.Controls[1]).Items));
			ComboBox values = (ComboBox) row.Controls[2];
			Assert.True(values.Visible);
			Assert.False(row.Controls[3].Visible);
			Assert.Equal(16, values.Items.Count);
			Assert.Equal("Pending", values.SelectedItem.ToString());
			// Choosing a field in the last row adds a new empty row.
			Assert.Equal(2, filter.Controls.Count);

			row = Pick(filter, 1, "Action Count");
			Assert.Equal(6, ((ComboBox) row.Controls[1]).Items.Count);
			Assert.False(row.Controls[2].Visible);
			row.Controls[3].Text = "x3";
			// Valid shows the box and waits for it, so the watcher must be running first.
			Func<string> box = Answer("Filter Error", DialogResult.OK);
			Assert.False(filter.Valid());
			Assert.Equal("Entered value does not pass validation test", box());
			row.Controls[3].Text = "3";
			Assert.True(filter.Valid());
			// Pending status is written as =4, and the count as =3 with the operator's default.
			Assert.Equal("<filter><status>=4</status><actionCount>=3</actionCount></filter>", filter.Value.OuterXml);

			Click(frame, "OnBMClearFilter");
			// Clearing leaves one empty row and an empty filter element.
			Assert.Equal(1, filter.Controls.Count);
			Assert.Equal("<filter />", filter.Value.OuterXml);
			frame.Close();
		}

		static void Choose(ListBox list, string title)
		{
			list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == title);
		}

		[Fact]
		public void ColumnEditorChangesTheHeadersAndTheyStayAfterARestart()
		{
			MainFrame frame = Fresh();
			ListBox all = Field<ListBox>(frame, "listBoxBMBatchAllColumn"), visible = Field<ListBox>(frame, "listBoxBMBatchVisibleColumn");
			Assert.Equal(BatchHeaders, Headers(Field<ListView>(frame, "listViewBMBatch")));
			// Response is the only batch column hidden by default.
			Assert.Equal(new[] { "Response" }, Texts(all.Items));
			// Trace: adding puts Response last, Up moves it above Error Code, Actions is removed
			// and Batch ID moves below Status, giving edited.
			Action edit = () =>
			{
				Choose(all, "Response");
				Click(frame, "OnBMBatchAddColumn");
				Click(frame, "OnBMBatchUpColumn");
				Choose(visible, "Actions");
				Click(frame, "OnBMBatchRemoveColumn");
				Choose(visible, "Batch ID");
				Click(frame, "OnBMBatchDownColumn");
			};
			string[] edited = { "Status", "Batch ID", "Submitted", "Completed", "Response", "Error Code" };
			edit();
			Assert.Equal(edited, Texts(visible.Items));
			// Edits stay in the list boxes until Apply; the headers are unchanged.
			Assert.Equal(BatchHeaders, Headers(Field<ListView>(frame, "listViewBMBatch")));
			Click(frame, "OnBMColumnsCancel");
			Assert.Equal(BatchHeaders, Texts(visible.Items));

			edit();
			Click(frame, "OnBMColumnsApply");
			Assert.Equal(edited, Headers(Field<ListView>(frame, "listViewBMBatch")));
			frame.Close();

			frame = Start();
			// The applied columns were stored at close and return on start.
			Assert.Equal(edited, Headers(Field<ListView>(frame, "listViewBMBatch")));
			Assert.Equal(edited, Texts(Field<ListBox>(frame, "listBoxBMBatchVisibleColumn").Items));
			Click(frame, "OnBMColumnsLoadDefault");
			Assert.Equal(BatchHeaders, Headers(Field<ListView>(frame, "listViewBMBatch")));
			Assert.Equal(BatchHeaders, Texts(Field<ListBox>(frame, "listBoxBMBatchVisibleColumn").Items));
			frame.Close();
		}
	}
}
