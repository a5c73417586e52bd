/*
 * Runs the main window end to end. Requirements are put on servers and marked through the Window
 * helper, and Window.Deploy runs the marked actions. Results are read back from the target files,
 * from actions.log, or from a second MainForm started on the same files. Each dialog is answered
 * by a Fixture.Drive step set up in the using block around the call that opens it, and each step
 * is consumed once it takes a form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Provisioning.DeploymentTool;
using Microsoft.Provisioning.DeploymentTool.Engine;
using Xunit;

namespace DeploymentTool.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// Records the prompt label and returns true, so the Drive step goes on to click its
		/// button.
		/// </summary>
		static bool Prompt(Form f, ref string seen)
		{
			seen = Fixture.Get<Label>(f, "lblPrompt").Text;
			return true;
		}

		[Fact]
		public void TwoDependentRequirementsDeployInOneRunAndStayInstalled()
		{
			Fixture.Setup(true);
			using (MainForm main = Window.Start())
			{
				Window.Place(main, "Core Database", TargetType.SQlServer, "SQL01");
				Window.Place(main, "Core Engine", TargetType.FileServer, "FS01");
				// Marking the Core Database requirement raises a DlgAskUser, which is confirmed
				// with OK. No Drive surrounds the engine's mark that follows, so that mark must
				// ask nothing.
				using (Fixture.Drive(f => f is DlgAskUser && Fixture.Click(f, "btnOK")))
					Window.Mark(main, Window.Node(main, "Core Database"), "Deploy");
				Window.Mark(main, Window.Node(main, "Core Engine", "FS01"), "Deploy");
				// The run asks for a password once, and it is given as "secret".
				using (Fixture.Drive(f => f is DlgAskUser && Fixture.Answer(f, "secret", "btnOK")))
					Window.Deploy(main);
			}
			// A fresh window reads the target files again, so the "(installed)" suffixes show that
			// the run's work was kept.
			using (MainForm main = Window.Start())
			{
				Assert.Equal("SQL01 (installed)", Window.Node(main, "Core Database", "SQL01").Text);
				Assert.Equal("FS01 (installed)", Window.Node(main, "Core Engine", "FS01").Text);
				Assert.Equal(new[] { "FS01" }, Fixture.Get<ListBox>(main, "lstFile").Items.Cast<string>());
			}
		}

		[Fact]
		public void DeployWarnsOfPrerequisiteAndUndeployOfInstalledDependent()
		{
			Fixture.Setup(true, "SQL01:Core Database", "FS01:Core Engine");
			string deployPrompt = null, undeployPrompt = null;
			using (MainForm main = Window.Start())
			{
				Window.Place(main, "Core Database", TargetType.SQlServer, "SQL02");
				Window.Place(main, "Core Engine", TargetType.FileServer, "FS02");
				// The engine on FS02 needs the uninstalled database on SQL02, not the installed
				// one on SQL01. Cancel leaves FS02 unmarked, so its node text stays bare.
				using (Fixture.Drive(f => f is DlgAskUser && Prompt(f, ref deployPrompt) && Fixture.Click(f, "btnCancel")))
					Window.Mark(main, Window.Node(main, "Core Engine", "FS02"), "Deploy");
				// Undeploying SQL01's database would strand the engine installed on FS01. OK
				// accepts, and the node gains "- Undeploy".
				using (Fixture.Drive(f => f is DlgAskUser && Prompt(f, ref undeployPrompt) && Fixture.Click(f, "btnOK")))
					Window.Mark(main, Window.Node(main, "Core Database", "SQL01"), "Undeploy");

				Assert.Contains("Core Database on SQL02", deployPrompt);
				Assert.DoesNotContain("SQL01", deployPrompt);
				Assert.Equal("FS02", Window.Node(main, "Core Engine", "FS02").Text);
				Assert.Contains("Core Engine on FS01", undeployPrompt);
				Assert.Equal("SQL01 (installed) - Undeploy", Window.Node(main, "Core Database", "SQL01").Text);
			}
		}

		[Fact]
		public void VerifyOnNamespaceRequirementVerifiesOneInstance()
		{
			Fixture.Setup(true, "FS01:DNS Namespace", "FS02:DNS Namespace");
			using (MainForm main = Window.Start())
			{
				Window.Mark(main, Window.Node(main, "DNS Namespace"), "Verify");
				Window.Deploy(main);
			}
			// There are two installed instances, yet the log must hold exactly one Verify line.
			Assert.Single(File.ReadAllLines(Path.Combine(Fixture.Targets, "actions.log")), l => l.Contains(" Verify "));
		}

		[Theory]
		[InlineData(true, true, false)]
		[InlineData(false, false, true)]
		public void CancellingTheRunOrThePasswordStopsAfterOrAtTheCurrentAction(bool cancelRun, bool engine, bool viewer)
		{
			Fixture.Setup(true);
			using (MainForm main = Window.Start())
			{
				Window.Place(main, "Core Database", TargetType.SQlServer, "SQL01");
				Window.Place(main, "Core Engine", TargetType.FileServer, "FS01");
				Window.Place(main, "Trace Viewer", TargetType.FileServer, "FS01");
				foreach (string r in new[] { "Core Database", "Core Engine", "Trace Viewer" })
					Window.Mark(main, Window.Node(main, r).Nodes[0], "Deploy");
				// With cancelRun, the password is given and the cancel dialog is answered Yes in
				// the same tick, so the engine's action finishes and the viewer's never runs.
				// Otherwise the password prompt is cancelled, which skips only the engine while
				// the database and the viewer still install.
				using (Fixture.Drive(f => f is DlgAskUser && (cancelRun ? Fixture.Answer(f, "secret", "btnOK") && CancelRun() : Fixture.Click(f, "btnCancel"))))
					Window.Deploy(main);
			}
			Assert.True(Fixture.Installed("SQL01", "Core Database"));
			Assert.Equal(engine, Fixture.Installed("FS01", "Core Engine"));
			Assert.Equal(viewer, Fixture.Installed("FS01", "Trace Viewer"));
		}

		static bool CancelRun()
		{
			// Single needs exactly one cancel dialog open at this moment, alongside the password
			// prompt. The click is posted, like the answer before it.
			return Fixture.Click(Application.OpenForms.OfType<DlgCancelDeployment>().Single(), "btnYes");
		}
	}
}
