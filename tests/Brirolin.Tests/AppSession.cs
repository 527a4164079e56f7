using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Brirolin.Tests
{
    /// <summary>
    /// Runs the app as the user does: the backend and the set-top box stand-ins in the
    /// background, and the app in the host, fed with host commands; returns what the host printed.
    /// </summary>
    public sealed class AppServers : IDisposable
    {
        private Process _backend;
        private readonly Process _box;
        private readonly StringBuilder _boxOutput = new StringBuilder();
        private readonly StringBuilder _backendOutput = new StringBuilder();
        private readonly (string, string)[] _backendSettings;

        public AppServers() : this(null)
        {
        }

        /// <summary>Servers whose backend answers from the given data file in place of its own (and whose box is at the given postcode).</summary>
        internal AppServers(string backendData, string boxPostcode = null)
        {
            Root = FindRoot();
            Work = Directory.CreateTempSubdirectory("brirolin-app-").FullName;
            CertPath = Path.Combine(Work, "backend-cert.pem");
            SsdpPort = FreePort();
            var authFilePort = FreePort();
            AppPath = CopyApp(authFilePort);
            _backendSettings = new[]
            {
                ("BRIROLIN_BACKEND_PORT", FreePort().ToString()),
                ("BRIROLIN_BACKEND_HTTPS_PORT", authFilePort.ToString()),
                ("BRIROLIN_BACKEND_CERT", CertPath),
                ("BRIROLIN_BACKEND_DATA", backendData ?? Path.Combine(Path.GetDirectoryName(Stub("Backend", "Brirolin.Backend.dll"))!, "data.json")),
                ("BRIROLIN_BACKEND_STATE", Path.Combine(Work, "backend-state.json")),
            };
            _backend = Start(Stub("Backend", "Brirolin.Backend.dll"), _backendOutput, _backendSettings);
            _box = Start(Stub("SetTopBox", "SetTopBox.dll"), _boxOutput,
                ("BRIROLIN_SSDP_PORT", SsdpPort.ToString()),
                ("BRIROLIN_STB_HTTP_PORT", FreePort().ToString()),
                ("BRIROLIN_STB_WSS_PORT", FreePort().ToString()),
                ("BRIROLIN_STB_POSTCODE", boxPostcode));
            WaitForBackend();
        }

        /// <summary>Stops the backend and starts it again on the same ports and state file, as the service restarts.</summary>
        public void RestartBackend()
        {
            _backend.Kill(true);
            _backend.WaitForExit();
            File.Delete(CertPath);
            _backend = Start(Stub("Backend", "Brirolin.Backend.dll"), _backendOutput, _backendSettings);
            WaitForBackend();
        }

        private void WaitForBackend()
        {
            for (var i = 0; i < 150 && !File.Exists(CertPath); i++)
                Thread.Sleep(200);
            Thread.Sleep(500);
        }

        public string Root { get; }
        public string AppPath { get; }
        public string Work { get; }
        public string CertPath { get; }
        public int SsdpPort { get; }

        public string BoxOutput
        {
            get { lock (_boxOutput) return _boxOutput.ToString(); }
        }

        public string BackendOutput
        {
            get { lock (_backendOutput) return _backendOutput.ToString(); }
        }

        /// <summary>A new data folder, i.e. a first run of a newly installed app.</summary>
        public string NewDataDir() => Directory.CreateDirectory(Path.Combine(Work, "data-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>Starts the app on the data folder, runs the host commands, and returns the output.</summary>
        public string Run(string dataDir, params string[] commands) => Run(dataDir, CertPath, commands);

        /// <summary>Runs the app with host settings, e.g. ("BRIROLIN_DEVICE", "tablet").</summary>
        public string RunWith((string Name, string Value)[] settings, string dataDir, params string[] commands) =>
            Run(dataDir, CertPath, commands, settings);

        /// <summary>Runs the app on a device that trusts the backend's certificate once it is at certPath.</summary>
        internal string Run(string dataDir, string certPath, string[] commands, params (string Name, string Value)[] settings)
        {
            var host = Start(Stub("AndroidHost", "AndroidHost.dll"), null, new[] {
                ("BRIROLIN_APP", AppPath),
                ("BRIROLIN_DATA", dataDir),
                ("BRIROLIN_BACKEND_CERT", certPath),
                ("BRIROLIN_SSDP_PORT", SsdpPort.ToString()) }.Concat(settings).ToArray());
            var output = new StringBuilder();
            host.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            host.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();
            foreach (var command in commands)
                host.StandardInput.WriteLine(command);
            host.StandardInput.WriteLine("quit");
            if (!host.WaitForExit(180000))
                host.Kill(true);
            host.WaitForExit();
            lock (output) return output.ToString();
        }

        public void Dispose()
        {
            foreach (var process in new[] { _backend, _box })
            {
                try { process.Kill(true); } catch (InvalidOperationException) { }
            }
            try { Directory.Delete(Work, true); } catch (IOException) { }
        }

        private static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;

        /// <summary>
        /// A copy of the built app whose Assets/auth.json names this run's auth-file port, as the
        /// device's own setting, so that several runs can share the machine.
        /// </summary>
        private string CopyApp(int authFilePort)
        {
            var source = Path.Combine(Root, "001_Brirolin", "src", "Droid", "bin", Configuration, "net10.0");
            var target = Path.Combine(Work, "app");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
                File.Copy(file, copy);
            }
            var authFile = Path.Combine(target, "Assets", "auth.json");
            File.WriteAllText(authFile, File.ReadAllText(authFile).Replace("127.0.0.1:5443", "127.0.0.1:" + authFilePort));
            return Path.Combine(target, "Brirolin.Droid.dll");
        }

        private string Stub(string folder, string dll) =>
            Path.Combine(Root, "stubs", folder, "bin", Configuration, "net10.0", dll);

        private Process Start(string dll, StringBuilder sink, params (string Name, string Value)[] settings)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Work
            };
            foreach (var (name, value) in settings)
                info.Environment[name] = value;
            var process = Process.Start(info)!;
            if (sink != null)
            {
                process.OutputDataReceived += (s, e) => { lock (sink) sink.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (sink) sink.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
            return process;
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Brirolin.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppServers>
    {
    }
}
