// Console that starts the text device (stubs/Android, AndroidHost) with the native app or the Forms head and reads one command a line after the prompt "> ".
using System;
using System.IO;
using System.Reflection;
using AndroidHost;

static class Program
{
	static int Main(string[] args)
	{
		string app = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "native", data = null, screen = null;
		for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--data") data = args[i + 1]; else if (args[i] == "--screen") screen = args[i + 1];
		using var device = new Device(data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".renvedor-device", app)) { LargeScreen = screen == "large" };
		device.Launch(Assembly.Load(app == "forms" ? "Renvedor.MobileApplicationV3.Android" : "Renvedor.AndroidApp"));
		Console.Write(device.Screen() + "> ");
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
			Console.Write("\n" + device.Run(line) + "> ");
		return 0;
	}
}
