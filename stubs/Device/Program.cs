// Stand-in for the phone's screen and finger: `dotnet run --project stubs/Device [--package NAME] [--data DIR]`, commands on stdin.
using System;
using System.IO;
using System.Text;
using Android.Host;

namespace Synonix.Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            string package = null, data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i] == "--package") package = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else { Console.Error.WriteLine("usage: Device [--package NAME] [--data DIR]"); return 2; }
            var screen = Console.Out;
            Console.SetOut(new LogWriter()); // the app's Console.WriteLine goes to the device log, as on a phone
            var phone = Phone.Start(data, package);
            screen.Write(phone.Screen());
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) screen.WriteLine("> " + line);
                if (line == "quit") break;
                screen.Write(phone.Do(line));
                screen.Flush();
            }
            phone.Stop();
            return 0;
        }

        sealed class LogWriter : TextWriter
        {
            readonly StringBuilder line = new StringBuilder();
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char c)
            {
                if (c == '\n') { lock (line) { Host.AddLog("I/mono-stdout: " + line); line.Clear(); } }
                else if (c != '\r') lock (line) line.Append(c);
            }
        }
    }
}
