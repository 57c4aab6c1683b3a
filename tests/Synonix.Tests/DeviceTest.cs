using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading;
using Xunit;

// The app keeps process-wide state and the host has one UI thread: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Synonix.Tests
{
    /// <summary>The backend replacement (stubs/Server) on a free loopback port, once per test run; SYNONIX_URL points the app at it.</summary>
    public static class TestServer
    {
        public static string Url { get; private set; }
        static Process process;

        // Before any test touches SynonixConstants, which reads SYNONIX_URL once.
        [ModuleInitializer]
        internal static void Init()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Environment.SetEnvironmentVariable("SYNONIX_URL", Url);
        }

        public static void EnsureStarted()
        {
            if (process != null && !process.HasExited) return;
            var dir = AppContext.BaseDirectory;
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { WorkingDirectory = dir, UseShellExecute = false };
            foreach (var a in new[] { Path.Combine(dir, "Server.dll"), "--urls", Url }) psi.ArgumentList.Add(a);
            psi.Environment["Logging__LogLevel__Default"] = "Warning";
            process = Process.Start(psi);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(true); } catch (InvalidOperationException) { } };
            var uri = new Uri(Url);
            for (var limit = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < limit; Thread.Sleep(100))
            {
                if (process.HasExited) throw new InvalidOperationException("the server exited with " + process.ExitCode);
                try { using (new TcpClient(uri.Host, uri.Port)) return; } catch (SocketException) { }
            }
            throw new TimeoutException("the server did not listen on " + Url);
        }
    }

    /// <summary>
    /// A phone with a fresh data folder, against the test server; Phone.Do runs the device's commands. Each phone
    /// loads the app and the host anew, as a phone starts a new process, so no state is left from another test.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "synonix-test-" + Guid.NewGuid().ToString("N"));
        protected dynamic Phone;

        protected DeviceTest()
        {
            TestServer.EnsureStarted();
            Phone = Start(DataDir);
        }

        /// <summary>Stops the phone and starts it again on the same data folder.</summary>
        protected string Restart()
        {
            Phone.Stop();
            Phone = Start(DataDir);
            return Phone.Screen();
        }

        static dynamic Start(string dataDir) =>
            new PhoneContext().LoadFromAssemblyName(new AssemblyName("Device")).GetType("Synonix.Device.Phone")
                .GetMethod("Start").Invoke(null, new object[] { dataDir, null });

        public void Dispose()
        {
            Phone.Stop();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        sealed class PhoneContext : AssemblyLoadContext
        {
            static readonly string[] own = { "Device", "Synonix.Droid", "Mono.Android" };

            protected override Assembly Load(AssemblyName name) =>
                Array.IndexOf(own, name.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }
}
