/*
 * Drives the viewer's batch-manager tab against freshly seeded databases, working its private
 * handlers and controls through the reflection helpers in Viewer. Each test builds a fresh frame,
 * sets controls, clicks a handler, and waits for the loader thread so its results reach the lists.
 * Message boxes block the clicking call, so a watcher from Answer is armed before each click that
 * raises one. The database is then queried directly to check rows changed by execute and delete.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static MpfDbView.Tests.Viewer;

namespace MpfDbView.Tests
{
	// the viewer's database jobs against the SQL Server stand-in and the seeded PostgreSQL
	public class QueueTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test starts from newly seeded
		/// databases; Setup itself runs only once, guarded by its flag.
		/// </summary>
		public QueueTests() { Setup(); Db.Seed(); }

		[Fact]
		public void GetTranServerListListsTheActiveServerAndConnectsToIt()
		{
			// Fresh wipes the stored settings, so the config server box starts from its defaults.
			MainFrame frame = Fresh();
			// the config server typed in the box, not the one saved at the last close
			Field<TextBox>(frame, "textBoxConfigServer").Text = "(local).NoConfig";
			// The watcher must start before the click, which blocks until the box is closed; box()
			// joins the watcher and returns the text, or null if no such box showed within 400
			// polls of 50 ms.
			Func<string> box = Answer("Load Transaction Server List", DialogResult.OK);
			Click(frame, "OnGetTranServerList");
			// The failed load's message names the server typed in the box, in lower case.
			Assert.Contains("noconfig", box());
			Field<TextBox>(frame, "textBoxConfigServer").Text = "(local).MPFConfig";
			Click(frame, "OnGetTranServerList");
			// With a reachable config server, the single active transaction server is listed, made
			// current in the options and shown on the batch-manager tab.
			Assert.Equal(new[] { "localhost.MPFTranLogData" }, Texts(Field<ListBox>(frame, "listBoxTranServer").Items));
			Assert.Equal("localhost.MPFTranLogData", Settings.options.CurrentTranServer);
			Assert.Equal("localhost.MPFTranLogData", Field<TextBox>(frame, "textBoxBMCurrentTranServer").Text);
			frame.Close();
		}

		/// <summary>
		/// Sets the first filter row to field and value (field null leaves the filter empty), sets
		/// the all-batches box, retrieves, and returns the batch IDs in list order.
		/// </summary>
		static string[] Retrieve(MainFrame frame, string field, string value, bool allBatches)
		{
			Filter filter = Field<Filter>(frame, "filterBM");
			if (field != null)
			{
				Control row = filter.Controls[0];
				ComboBox fields = (ComboBox) row.Controls[0], values = (ComboBox) row.Controls[2];
				fields.SelectedItem = fields.Items.Cast<object>().First(i => i.ToString() == field);
				// Setting SelectedItem from code does not run the row's handler, so it is called
				// directly; it decides whether the value goes in the drop-down at Controls[2] or
				// the text box at Controls[3].
				Call(row, "OnFieldSelected", null, EventArgs.Empty);
				if (values.Visible) values.SelectedItem = values.Items.Cast<object>().First(i => i.ToString() == value);
				else row.Controls[3].Text = value;
			}
			Field<CheckBox>(frame, "checkBoxBMAllBatches").Checked = allBatches;
			Click(frame, "OnBMRetrieveRecords");
			// The list is filled by loader callbacks that run only while Wait pumps messages.
			Wait(frame);
			return Column(Field<ListView>(frame, "listViewBMBatch"), 0);
		}

		/// <summary>
		/// B-0005 shows only with all batches on, e.g. Received with allBatches true gives just
		/// B-0005, while the unfiltered row without it stops at B-0004; "sql" and "0003" pick
		/// single batches by part of their value.
		/// </summary>
		[Theory]
		[InlineData(null, null, false, "B-0001 B-0002 B-0003 B-0004")]
		[InlineData("Batch Status", "Pending", false, "B-0001")]
		[InlineData("Batch Status", "Received", true, "B-0005")]
		[InlineData("Computer Name", "sql", false, "B-0002")]
		[InlineData("Batch ID", "0003", false, "B-0003")]
		[InlineData(null, null, true, "B-0001 B-0002 B-0003 B-0004 B-0005")]
		public void RetrieveRecordsShowsTheFilteredBatches(string field, string value, bool allBatches, string batches)
		{
			MainFrame frame = Fresh();
			Assert.Equal(batches.Split(' '), Retrieve(frame, field, value, allBatches));
			frame.Close();
		}

		[Fact]
		public void RetrieveCancelsTheRunningQueryBeforeItStarts()
		{
			MainFrame frame = Fresh();
			SqlXmlLoader loader = Field<SqlXmlLoader>(frame, "loader");
			// The ten-second sleep keeps the loader busy when Retrieve starts its own query.
			loader.StartQuery("select pg_sleep(10)", "(local)", "MPFTranLogData", "", "");
			// Read now, because the next query puts a new thread in the field.
			Thread running = Field<Thread>(loader, "_thread");
			Thread.Sleep(500);
			// Yes to the running-load question and OK to the error from the interrupted query;
			// without these watchers Retrieve would hang on the open boxes.
			Answer("Data Loading", DialogResult.Yes);
			Answer("Error execution command", DialogResult.OK);
			Assert.Equal(new[] { "B-0001", "B-0002", "B-0003", "B-0004" }, Retrieve(frame, null, null, false));
			Assert.False(running.IsAlive);
			frame.Close();
		}

		[Fact]
		public void SelectingABatchShowsItsActionsAndEveryColumnInTheDetailTabs()
		{
			MainFrame frame = Fresh();
			Retrieve(frame, null, null, false);
			ListView batches = Field<ListView>(frame, "listViewBMBatch");
			// Retrieve selects the first batch, so its two actions are shown at once.
			Assert.Equal(new[] { "A-0001", "A-0002" }, Column(Field<ListView>(frame, "listViewBMAction"), 0));
			// Deselect first so only B-0003 stays selected.
			batches.Items[0].Selected = false;
			batches.Items[2].Selected = true;
			Assert.Equal(new[] { "A-0004" }, Column(Field<ListView>(frame, "listViewBMAction"), 0));

			ListView batchDetail = Field<ListView>(frame, "listViewBMBatchDetail");
			// Column 0 holds the column names and column 1 their values, one row per batch column.
			Assert.Equal(new[] { "Batch ID", "Actions", "Status", "Submitted", "Completed", "Error Code" }, Column(batchDetail, 0));
			Assert.Equal(new[] { "B-0003", "1", "Error", "2024-03-02 10:58:00.000", "2024-03-02 11:00:00.000", "5" }, Column(batchDetail, 1));
			// The stored XML is shown indented, with CRLF line ends and tabs.
			Assert.Equal("<response>\r\n\t<error code=\"5\">access denied</error>\r\n</response>", Field<TextBox>(frame, "textBoxBMBatchResponse").Text);

			ListView actionDetail = Field<ListView>(frame, "listViewBMActionDetail");
			// One row per action column, 14 in all, including one whose value is empty.
			Assert.Equal(14, actionDetail.Items.Count);
			Assert.Equal(new[] { "A-0004", "B-0003", "1", "DNS01", "Failed awaiting operator", "3", "3", "", "Exponential", "Wait for operator", "60", "0", "30", @"hosting\admin" },
				Column(actionDetail, 1));
			Assert.Equal("<executeXml>\r\n\t<procedure>DeleteZone</procedure>\r\n</executeXml>", Field<TextBox>(frame, "textBoxBMActionRequest").Text);
			Assert.Equal("<response>\r\n\t<error code=\"5\">access denied</error>\r\n</response>", Field<TextBox>(frame, "textBoxBMActionResponse").Text);
			frame.Close();
		}

		[Fact]
		public void ExecuteNowSetsNextRetryTimeAndReportsTheRowCount()
		{
			MainFrame frame = Fresh();
			Retrieve(frame, null, null, false);
			Func<string> box = Answer("Command Complete", DialogResult.OK);
			// The first batch is still selected, so its two actions get a new retry time.
			Click(frame, "OnBMExecuteBatches");
			Wait(frame);
			Assert.Contains("Was updated 2 row(s)", box());
			// Updated rows carry a retry time near now, so one minute back is the cutoff.
			Assert.Equal(new[] { "A-0001", "A-0002" }, Db.Ids("select action_id from BM_Actions where nextRetryTime > localtimestamp - interval '1 minute' order by 1"));

			ListView actions = Field<ListView>(frame, "listViewBMAction");
			actions.Items[0].Selected = false;
			actions.Items[1].Selected = true;
			box = Answer("Command Complete", DialogResult.OK);
			// Clearing every retry time first means only the single-action update can match below.
			Db.Execute("mpftranlogdata", "update BM_Actions set nextRetryTime = null");
			Click(frame, "OnBMExecuteActions");
			Wait(frame);
			Assert.Contains("Was updated 1 row(s)", box());
			Assert.Equal(new[] { "A-0002" }, Db.Ids("select action_id from BM_Actions where nextRetryTime > localtimestamp - interval '1 minute'"));
			frame.Close();
		}

		[Fact]
		public void DeleteRemovesTheChosenBatchesOrActions()
		{
			MainFrame frame = Fresh();
			Retrieve(frame, null, null, false);
			ListView batches = Field<ListView>(frame, "listViewBMBatch");
			batches.Items[0].Selected = false;
			batches.Items[1].Selected = true;
			// B-0002 and B-0003 are both selected, with B-0001 deselected.
			batches.Items[2].Selected = true;
			Func<string> done = Answer("Command Complete", DialogResult.OK);
			Answer("Deleting batches", DialogResult.Yes);
			Click(frame, "OnBMDeleteBatches");
			Wait(frame);
			Assert.Contains("Was updated 2 row(s)", done());
			// B-0005 remains in the table though it is hidden from the list without all batches.
			Assert.Equal(new[] { "B-0001", "B-0004", "B-0005" }, Db.Ids("select batch_id from BM_Batches order by 1"));
			Assert.Equal(new[] { "B-0001", "B-0004" }, Column(batches, 0));

			ListView actions = Field<ListView>(frame, "listViewBMAction");
			actions.Items[0].Selected = false;
			actions.Items[1].Selected = true;
			done = Answer("Command Complete", DialogResult.OK);
			Answer("Deleting actions", DialogResult.Yes);
			Click(frame, "OnBMDeleteActions");
			Wait(frame);
			// After the batch delete the first batch is selected again, so its second action,
			// A-0002, is the one removed.
			Assert.Contains("Was updated 1 row(s)", done());
			// The actions of the deleted batches, such as A-0004, went with the batch delete.
			Assert.Equal(new[] { "A-0001", "A-0005" }, Db.Ids("select action_id from BM_Actions order by 1"));
			frame.Close();
		}
	}
}
