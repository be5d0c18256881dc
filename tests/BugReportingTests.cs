using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

public class BugReportingTests
{
	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>The bug-report server on this machine, started as README says, once it listens.</summary>
	static Process Receiver(int port, string folder)
	{
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "stubs", "BugReportReceiver"))) root = Path.GetDirectoryName(root);
		Process receiver = Process.Start(new ProcessStartInfo("dotnet", "run --project \"" + Path.Combine(root, "stubs", "BugReportReceiver") + "\" -- " + port + " \"" + folder + "\"")
		{ UseShellExecute = false, RedirectStandardOutput = true });
		for (int i = 0; i < 600; i++)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Dispose();
				return receiver;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
		throw new TimeoutException("the receiver did not start");
	}

	/// <summary>Frames go on while the report travels over the network, in real time.</summary>
	static void Until(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < 30)
		{
			EngineLoop.Step(1f / 30f);
			Thread.Sleep(10);
		}
		Assert.True(done(), "timed out");
	}

	[Fact]
	public void TheBKeyOpensTheFormAndAReportReachesTheReceiverWithItsLogsAndScreenshotOrIsKeptWhenItFails()
	{
		int port = FreePort();
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("BUG_REPORT_URL", "http://127.0.0.1:" + port + "/");
		Process receiver = null;
		bool answered = false;
		Application.LogCallback onLog = (message, stack, type) => answered |= message.Contains("Form upload complete");
		Application.logMessageReceived += onLog;
		try
		{
			Game.Start();
			Debug.Log("Before the report");

			// The form pauses the game; sent, it closes and the game goes on
			Game.Press(KeyCode.B);
			Assert.True(BugReporting.Shown);
			Assert.Equal(0f, Time.timeScale);
			GUIDevice.Type(0, "The door is stuck");
			GUIDevice.Type(1, "It does not open.");
			GUIDevice.Click("Submit");
			Game.Run(0.1f);
			Assert.False(BugReporting.Shown);
			Assert.Equal(1f, Time.timeScale);

			// Nobody receives it: the form shows again with its text, which is sent once the server runs
			Until(() => BugReporting.Shown);
			receiver = Receiver(port, folder);
			GUIDevice.Click("Submit");
			Until(() => answered);
			string report = Directory.GetDirectories(folder)[0];
			JsonElement received = JsonDocument.Parse(File.ReadAllText(Path.Combine(report, "fields.json"))).RootElement;
			JsonElement fields = received.GetProperty("fields"), files = received.GetProperty("files");
			Assert.Equal("The door is stuck", fields.GetProperty("summary").GetString());
			Assert.StartsWith("The bug I'm reporting is a minor issue.\n\nIt does not open.\n\nChronosight", fields.GetProperty("description").GetString());
			Func<string, byte[]> file = name => File.ReadAllBytes(Path.Combine(report, files.GetProperty(name).GetString()));
			Assert.Contains("Before the report", System.Text.Encoding.UTF8.GetString(file("log")));
			// The log file is written from the start
			Assert.Contains("Before the report", System.Text.Encoding.UTF8.GetString(file("currentLogFile")));
			// A 360-pixel-high PNG of the (blank) screen
			byte[] png = file("screenshot");
			Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 2, 128, 0, 0, 1, 104 }, new[] { png[0], png[1], png[2], png[3], png[16], png[17], png[18], png[19], png[20], png[21], png[22], png[23] });
			// B pressed while the result shows opens the form (pausing the game), which takes a click once the result has shown
			Game.Press(KeyCode.B);
			Assert.Equal(0f, Time.timeScale);
			Game.Run(2.5f);
			GUIDevice.Click("Close");
			Game.Run(0.1f);
			Assert.False(BugReporting.Shown);
			Assert.Equal(1f, Time.timeScale);

			// Quitting closes the log file with the whole log
			string last = "The last line " + Guid.NewGuid();
			Debug.Log(last);
			Application.Quit();
			Assert.Contains(last, string.Concat(Array.ConvertAll(Directory.GetFiles(Environment.CurrentDirectory, "Log?.txt"), File.ReadAllText)));
		}
		finally
		{
			Application.logMessageReceived -= onLog;
			Environment.SetEnvironmentVariable("BUG_REPORT_URL", null);
			if (receiver != null) receiver.Kill(true);
		}
	}

	[Fact]
	public void AfterTheDevF2KeyReloadsTheFirstSceneTheNewGamePassesTheSplash()
	{
		Game.Start();
		Game.Press(KeyCode.F2);
		Game.Run(1f);
		Game.Press(KeyCode.Space);
		UIManager um = null;
		Game.Until(() => (um = UnityEngine.Object.FindObjectOfType<UIManager>()) != null && um.GetPanel(PanelGroupType.System, "title") != null
			&& um.GetPanel(PanelGroupType.System, "title").IsVisible());
	}
}
