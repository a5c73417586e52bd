using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Provisioning.DeploymentTool.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeploymentTool.Tests
{
	static class Fixture
	{
		static string Base { get { return AppDomain.CurrentDomain.BaseDirectory; } }
		public static string Targets { get { return Path.Combine(Base, "test-targets"); } }

		// Writes the directory file (the current user an admin or not) and the target servers' files ("SERVER:Requirement").
		public static void Setup(bool admin, params string[] installed)
		{
			File.WriteAllText(Path.Combine(Base, "test-directory.txt"),
				"[Computers]\nfs01\nFS02\n[SqlServers]\nSQL01\nSQL02\n[Domain Admins]\nsomeone\n" + (admin ? Environment.UserName + "\n" : ""));
			if (Directory.Exists(Targets)) Directory.Delete(Targets, true);
			Directory.CreateDirectory(Targets);
			foreach (string s in installed)
			{
				string[] p = s.Split(':');
				File.AppendAllText(Path.Combine(Targets, p[0] + ".txt"), p[1] + "\n");
			}
		}

		public static bool Installed(string server, string requirement)
		{
			return TargetServers.IsInstalled(server, requirement);
		}

		// Each tick hands the open forms, newest first, to the next step until one takes it; after 10 s all are closed.
		public static Timer Drive(params Func<Form, bool>[] steps)
		{
			Queue<Func<Form, bool>> queue = new Queue<Func<Form, bool>>(steps);
			DateTime end = DateTime.Now.AddSeconds(10);
			Timer timer = new Timer();
			timer.Interval = 30;
			timer.Tick += delegate
			{
				if (queue.Count == 0) { timer.Stop(); return; }
				for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
				{
					Form f = Application.OpenForms[i];
					if (f.Visible && queue.Peek()(f)) { queue.Dequeue(); return; }
				}
				if (DateTime.Now > end)
				{
					timer.Stop();
					for (int i = Application.OpenForms.Count - 1; i >= 0; i--) Application.OpenForms[i].Close();
				}
			};
			timer.Start();
			return timer;
		}

		public static T Get<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true)[0];
		}

		// Posted, so that a dialog the click opens runs its own loop outside the timer's tick.
		public static bool Click(Form f, string button)
		{
			f.BeginInvoke((MethodInvoker)delegate { Get<Button>(f, button).PerformClick(); });
			return true;
		}

		public static bool Answer(Form f, string text, string button)
		{
			Get<TextBox>(f, "edtAnswer").Text = text;
			return Click(f, button);
		}

		// The text of a MessageBox (Mono's MessageBoxForm), or null for any other form.
		public static string MessageText(Form f)
		{
			FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return (f.GetType().Name == "MessageBoxForm" && text != null) ? (string)text.GetValue(f) : null;
		}

		public static object Call(object target, string method, params object[] args)
		{
			Type t = target as Type ?? target.GetType();
			for (; t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
				if (m != null) return m.Invoke(target is Type ? null : target, args);
			}
			throw new MissingMethodException(method);
		}
	}
}
