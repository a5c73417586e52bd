using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TRACEEVENTLib;
using Xunit;

public class TraceControllerTests
{
	static void Append(string file, string record)
	{
		File.AppendAllText(file, "pid=0x1\x03tid=0x2\x03tag=T\x03" + record + "\x04" + record + "\n");
	}

	static List<string> Settle(List<string> got)
	{
		Thread.Sleep(600);
		lock (got) return new List<string>(got);
	}

	[Fact]
	public void EachAppendedRecordArrivesOnceAfterStartNoneWhilePausedOrAfterStop()
	{
		string server = "T" + Guid.NewGuid().ToString("N");
		string file = TraceControllerStandIn.FileTraceController.GetTraceFile(server);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		Append(file, "before");
		TraceController controller = new TraceControllerStandIn.FileTraceController();
		var got = new List<string>();
		controller.TraceEvent += s => { lock (got) got.Add(s.Substring(s.IndexOf('\x04') + 1)); };
		try
		{
			controller.AttachToServer(server);
			controller.Start();
			Append(file, "a");
			File.AppendAllText(file, "pid=0x1\x03tid=0x2\n\x03tag=T\x03b");
			Assert.Equal(new[] { "a" }, Settle(got));
			File.AppendAllText(file, "\x04" + "b\n");
			Append(file, "c");
			Assert.Equal(new[] { "a", "b", "c" }, Settle(got));

			controller.Pause();
			Append(file, "d");
			Assert.Equal(3, Settle(got).Count);
			controller.Resume();
			Assert.Equal(new[] { "a", "b", "c", "d" }, Settle(got));

			controller.Stop();
			Append(file, "e");
			Assert.Equal(4, Settle(got).Count);
		}
		finally
		{
			controller.DetachFromServer(server);
			File.Delete(file);
		}
	}
}
