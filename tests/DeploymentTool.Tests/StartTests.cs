/*
 * Covers start-up and server entry: App.Main's admin check, AddServers with typed and browsed
 * names, and dragging servers onto a requirement's list. Fixture.Setup writes a directory file
 * whose Domain Admins group holds the current user only when admin is true. That file lists fs01
 * and FS02 as computers and SQL01 and SQL02 as SQL servers. MessageText picks message boxes out of
 * the open forms so their text can be checked and answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Provisioning.DeploymentTool;
using Microsoft.Provisioning.DeploymentTool.Engine;
using Xunit;

namespace DeploymentTool.Tests
{
	public class StartTests
	{
		[Theory]
		[InlineData(false, DialogResult.No, false)]
		[InlineData(false, DialogResult.Yes, true)]
		[InlineData(true, DialogResult.None, true)]
		public void MainWarnsUserOutsideDomainAdminsAndNoExits(bool admin, DialogResult answer, bool mainShown)
		{
			Fixture.Setup(admin);
			bool warned = false, shown = false;
			// Setting DialogResult closes the message box with the chosen answer. No is expected
			// to end Main with no main window, and Yes to go on to it.
			Func<Form, bool> warning = f =>
			{
				if (Fixture.MessageText(f) != Strings.WarnAdmin) return false;
				warned = true;
				f.DialogResult = answer;
				return true;
			};
			Func<Form, bool> main = f =>
			{
				if (!(f is MainForm)) return false;
				shown = true;
				// Closing the main window lets Main return so that the test can carry on.
				f.Close();
				return true;
			};
			// An admin gets no warning, so only the main-window step is queued. Main is static, so
			// Call invokes it with no instance.
			using (admin ? Fixture.Drive(main) : Fixture.Drive(warning, main))
				Fixture.Call(typeof(App), "Main");

			Assert.Equal(!admin, warned);
			Assert.Equal(mainShown, shown);
		}

		[Fact]
		public void AddServerAcceptsListedNameInAnyCaseAndRefusesEmptyOrUnknown()
		{
			Fixture.Setup(true);
			List<string> messages = new List<string>();
			Func<Form, bool> refused = f =>
			{
				string text = Fixture.MessageText(f);
				if (text == null) return false;
				messages.Add(text);
				f.DialogResult = DialogResult.OK;
				return true;
			};
			AddServers adder = new AddServers();
			// The steps alternate: a blank name, then its refusal box, then an unknown name and
			// its refusal, and finally Fs01. Fs01 matches the directory's lowercase fs01 because
			// case is ignored, and Get returns 1 for the one name accepted.
			using (Fixture.Drive(f => f is DlgAddServer && Type(f, " ") && Fixture.Click(f, "btnOK"), refused,
								 f => f is DlgAddServer && Type(f, "NOSUCH") && Fixture.Click(f, "btnOK"), refused,
								 f => f is DlgAddServer && Type(f, "Fs01") && Fixture.Click(f, "btnOK")))
				Assert.Equal(1, adder.Get(null, TargetType.FileServer, false));

			Assert.Equal("FS01", adder.ServerName, ignoreCase: true);
			Assert.Equal(new[] { Strings.ServerNameEmpty(TargetType.FileServer), Strings.ServerNameInvalid("NOSUCH", TargetType.FileServer) }, messages);
		}

		static bool Type(Form f, string text)
		{
			Fixture.Get<TextBox>(f, "edtServerName").Text = text;
			return true;
		}

		[Theory]
		[InlineData(false, new[] { "SQL02" })]
		[InlineData(true, new[] { "SQL01", "SQL02" })]
		public void BrowseReturnsTheServersPicked(bool multiple, string[] expected)
		{
			Fixture.Setup(true);
			AddServers adder = new AddServers();
			using (Fixture.Drive(f => f is DlgAddServer && Fixture.Click(f, "btnServerBrowse"),
								 f => f is DlgServerBrowser && PickAll(f) && Fixture.Click(f, "btnOK")))
				Assert.Equal(expected.Length, adder.Get(null, TargetType.SQlServer, multiple));

			// With single selection each SetSelected moves the one selection, so only the last
			// item, SQL02, stays picked. With multiple selection both stay picked.
			Assert.Equal(expected, adder.ServerNames);
		}

		static bool PickAll(Form f)
		{
			ListBox list = Fixture.Get<ListBox>(f, "lstServers");
			for (int i = 0; i < list.Items.Count; i++) list.SetSelected(i, true);
			return true;
		}

		[Fact]
		public void ServerDraggedOntoListOfItsTypeIsTakenAndOntoAnotherRefused()
		{
			Fixture.Setup(true);
			using (MainForm main = Window.Start())
			{
				ServerListBox target = Window.Select(main, "Core Engine");
				// Core Engine's list takes file servers, so FS01 is copied in and SQL01 is
				// refused, and only FS01 ends up in the list.
				Assert.Equal(DragDropEffects.Copy, Window.Drop(target, TargetType.FileServer, "FS01"));
				Assert.Equal(DragDropEffects.None, Window.Drop(target, TargetType.SQlServer, "SQL01"));
				Assert.Equal(new[] { "FS01" }, target.Items.Cast<string>());

				// A press on no item, then a move, drags nothing.
				ServerListBox pool = Fixture.Get<ServerListBox>(main, "lstFile");
				// Call finds the protected handlers by walking the type's base chain. The test
				// expects these two calls to raise nothing.
				Fixture.Call(pool, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				Fixture.Call(pool, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 60, 60, 0));
			}
		}
	}
}
