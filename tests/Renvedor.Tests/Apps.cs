using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Renvedor.Tests
{
	// The server stand-in on 127.0.0.1:5080 (where both apps' settings point), started once for the device tests.
	public sealed class ServerFixture : IDisposable
	{
		readonly WebApplication _waServer;

		public ServerFixture()
		{
			// A server already listening on 5080 is reused; _waServer then stays null and Dispose
			// stops nothing.
			if (IsListening())
				return;
			_waServer = Renvedor.Server.Program.Create(new[] { "--urls", "http://127.0.0.1:5080" });
			_waServer.StartAsync().GetAwaiter().GetResult();
		}

		static bool IsListening()
		{
			// A refused connection raises SocketException, which here means the port is free.
			try { using (new TcpClient("127.0.0.1", 5080)) return true; }
			catch (SocketException) { return false; }
		}

		public void Dispose() => _waServer?.StopAsync().GetAwaiter().GetResult();
	}

	[CollectionDefinition("device")]
	public class DeviceCollection : ICollectionFixture<ServerFixture> { }

	// One start of an app on the device (stubs/Device), in a process of its own as on a phone, driven through the device's commands.
	public sealed class App : IDisposable
	{
		readonly Process _pDevice;

		App(string app, string dataFolder, params string[] options)
		{
			// Without a folder every start gets a fresh data directory, so nothing carries over
			// between tests; passing one lets a later start see an earlier start's data.
			DataDirectory = dataFolder ?? Path.Combine(Path.GetTempPath(), "renvedor-tests", Guid.NewGuid().ToString("N"));
			ProcessStartInfo psi = new ProcessStartInfo(Environment.ProcessPath) { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string arg in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Device.dll"), app, "--data", DataDirectory }.Concat(options))
				psi.ArgumentList.Add(arg);
			_pDevice = Process.Start(psi);
			Screen = ReadScreen();
		}

		public static App Native(string dataFolder = null, params string[] options) => new App("native", dataFolder, options);
		public static App Forms(string dataFolder = null) => new App("forms", dataFolder);
		public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "renvedor-tests", Guid.NewGuid().ToString("N"));

		public string DataDirectory { get; }
		public string Screen { get; private set; }
		public bool IsRunning => !Screen.StartsWith("== (app ended)");

		public string Run(string command)
		{
			_pDevice.StandardInput.WriteLine(command);
			return Screen = ReadScreen();
		}

		// The screen is what the device prints from its "== " line up to its prompt; the app's own console output comes before it.
		string ReadScreen()
		{
			StringBuilder sbOutput = new StringBuilder();
			// Reads one character at a time until the prompt "\n> " or the end of the stream.
			// Reading past the prompt would block until the next command.
			for (int c; !sbOutput.ToString().EndsWith("\n> ") && (c = _pDevice.StandardOutput.Read()) >= 0;)
				sbOutput.Append((char)c);
			string output = sbOutput.ToString();
			// With no "== " line, IndexOf gives -1 and start becomes 0, so the whole output is
			// kept.
			int start = output.StartsWith("== ") ? 0 : output.IndexOf("\n== ") + 1;
			return output.Substring(start).TrimEnd('>', ' ');
		}

		public void Dispose()
		{
			_pDevice.StandardInput.WriteLine("quit");
			// Waits up to 10 seconds for the app to end after "quit", then kills it so a hung
			// device cannot stall the run.
			if (!_pDevice.WaitForExit(10000))
				_pDevice.Kill();
			_pDevice.Dispose();
		}
	}
}
