/*
 * Checks the engine's dependency rules and two of its dialogs against the target files written by
 * Fixture.Setup, where a "SERVER:Requirement" entry marks that requirement as already installed on
 * that server. Depends.Create is checked both for single entities and for whole requirements.
 * DlgActionVerify is checked for which entities a Verify on a requirement marks, and DlgAskUser
 * for what it writes back into a UiInfo. Dialogs are answered by Fixture.Drive steps, which run
 * while ShowDialog's loop waits.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Provisioning.DeploymentTool;
using Microsoft.Provisioning.DeploymentTool.Engine;
using Xunit;
using Action = Microsoft.Provisioning.DeploymentTool.Engine.Action;

namespace DeploymentTool.Tests
{
	public class EngineTests
	{
		/// <summary>
		/// Looks the requirement up in the loaded Catalog and puts it on the named server,
		/// returning the Entity that the tests mark and inspect.
		/// </summary>
		static Entity Place(Catalog catalog, string requirement, string server)
		{
			return catalog.Find(requirement).AddServer(server);
		}

		[Fact]
		public void EntityDependsListsWhatTheActionLeavesBehindUntilMarkedAlike()
		{
			// SQL02 already holds the database and FS02 the engine, so db1 and engine1 are the
			// copies not yet installed and db2 and engine2 are the installed ones.
			Fixture.Setup(true, "SQL02:Core Database", "FS02:Core Engine");
			Catalog catalog = Catalog.Load();
			Entity db1 = Place(catalog, "Core Database", "SQL01"), db2 = Place(catalog, "Core Database", "SQL02");
			Entity engine1 = Place(catalog, "Core Engine", "FS01"), engine2 = Place(catalog, "Core Engine", "FS02");

			Depends deploy = Depends.Create(Action.Deploy, engine1);
			Assert.Equal(Depends.DependencyType.DependsOn, deploy.Type);
			// Deploying engine1 needs a database that is not installed yet, so db1 is listed,
			// while db2 is left out because it is already on SQL02.
			Assert.Equal(new[] { db1 }, deploy.DependsOn.Cast<Entity>());
			Assert.Contains("Core Database on SQL01", deploy.Prompt);

			Depends undeploy = Depends.Create(Action.Undeploy, db2);
			// Undeploying the installed db2 would leave the installed engine2 behind, so engine2
			// is named as a dependent.
			Assert.Equal(new[] { engine2 }, undeploy.Dependents.Cast<Entity>());

			// Once db1 is itself marked Deploy and engine2 Undeploy, the same checks find nothing
			// left to warn about: an empty DependsOn list and an empty prompt. Verify has no
			// dependency check and gives null.
			db1.Action = Action.Deploy;
			engine2.Action = Action.Undeploy;
			Assert.Equal(0, Depends.Create(Action.Deploy, engine1).DependsOn.Count);
			Assert.Equal("", Depends.Create(Action.Undeploy, db2).Prompt);
			Assert.Null(Depends.Create(Action.Verify, engine1));
		}

		[Fact]
		public void RequirementDependsTakesOnlyEntitiesOfferingTheAction()
		{
			Fixture.Setup(true, "SQL02:Core Database");
			Catalog catalog = Catalog.Load();
			Entity db1 = Place(catalog, "Core Database", "SQL01"), db2 = Place(catalog, "Core Database", "SQL02");
			Place(catalog, "Trace Viewer", "FS01");

			// At the requirement level, Deploy gathers only the uninstalled db1 and Undeploy only
			// the installed db2. A requirement installed nowhere gives null for Undeploy, and
			// Redeploy is expected to give null.
			Assert.Equal(new[] { db1 }, Depends.Create(Action.Deploy, catalog.Find("Core Database")).Entities.Cast<Entity>());
			Assert.Equal(new[] { db2 }, Depends.Create(Action.Undeploy, catalog.Find("Core Database")).Entities.Cast<Entity>());
			Assert.Null(Depends.Create(Action.Undeploy, catalog.Find("Trace Viewer")));
			Assert.Null(Depends.Create(Action.Redeploy, catalog.Find("Core Database")));
		}

		[Theory]
		[InlineData("DNS Namespace", "-", "Verify", "-")]
		[InlineData("Core Database", "-", "Verify", "-")]
		[InlineData("Trace Viewer", "-", "Verify", "Verify")]
		public void VerifyRequirementMarksFirstInstanceOfNamespaceOrCoreElseEach(string requirement, params string[] marks)
		{
			// The requirement is installed on FS02 and FS03 and only placed on FS01. For DNS
			// Namespace and Core Database just the first installed instance, FS02, should get
			// Verify, and for Trace Viewer both FS02 and FS03 should. FS01 is never marked, and
			// None is written as "-" in the data.
			Fixture.Setup(true, "FS02:" + requirement, "FS03:" + requirement);
			Catalog catalog = Catalog.Load();
			Place(catalog, requirement, "FS01");

			Assert.Equal(DialogResult.OK, new DlgActionVerify(catalog.Find(requirement)).ShowDialog());
			string[] servers = { "FS01", "FS02", "FS03" };
			// Place is asked again for each server so that the test can read back the mark the
			// dialog left on that server's entity.
			Assert.Equal(marks, servers.Select(s => Place(catalog, requirement, s).Action.ToString().Replace("None", "-")));
		}

		// A password box must show its mask, which a multiline box does not.
		static bool Masked(Form f, out bool masked)
		{
			TextBox answer = Fixture.Get<TextBox>(f, "edtAnswer");
			masked = answer.PasswordChar == '*' && !answer.Multiline;
			// Always true, so the step goes on to type the answer and click OK once the mask check
			// has been stored in the out parameter.
			return true;
		}

		[Fact]
		public void AskUserWritesAnswerOrCancelBack()
		{
			// told has cancelEnabled off and no answer set, while the other three start with an
			// empty answer.
			UiInfo answered = new UiInfo(), canceled = new UiInfo(), told = new UiInfo(), closed = new UiInfo();
			answered.answer = canceled.answer = closed.answer = "";
			answered.password = true;
			told.cancelEnabled = false;
			bool masked = false;
			using (Fixture.Drive(f => f is DlgAskUser && Masked(f, out masked) && Fixture.Answer(f, "secret", "btnOK")))
				new DlgAskUser(answered).ShowDialog();
			using (Fixture.Drive(f => f is DlgAskUser && Fixture.Answer(f, "x", "btnCancel")))
				new DlgAskUser(canceled).ShowDialog();
			using (Fixture.Drive(f => f is DlgAskUser && Fixture.Click(f, "btnOK")))
				new DlgAskUser(told).ShowDialog();
			// The title bar's close box, where Cancel is offered.
			using (Fixture.Drive(f => { if (f is DlgAskUser) f.Close(); return f is DlgAskUser; }))
				new DlgAskUser(closed).ShowDialog();

			Assert.True(masked);
			Assert.Equal("secret", answered.answer);
			Assert.False(answered.canceled);
			Assert.True(canceled.canceled);
			// OK on told is expected to leave answer null and canceled false, and closing from the
			// title bar counts as a cancel.
			Assert.Null(told.answer);
			Assert.False(told.canceled);
			Assert.True(closed.canceled);
		}
	}
}
