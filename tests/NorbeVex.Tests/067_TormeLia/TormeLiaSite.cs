using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// The TormeLia site started as the README starts it (run-tormelia.sh, here on port 18080),
    /// stopped again when the tests are done.
    /// </summary>
    public sealed class TormeLiaSite : IDisposable
    {
        public const int Port = 18080;
        private readonly string runFolder = "/tmp/tormelia-" + Port;
        private readonly int sqlServerPid;

        public TormeLiaSite()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "run-tormelia.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            var start = new ProcessStartInfo("bash", "run-tormelia.sh " + Port)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var script = Process.Start(start))
            {
                string output = script.StandardOutput.ReadToEnd();
                script.WaitForExit();
                if (script.ExitCode != 0) throw new InvalidOperationException("run-tormelia.sh failed: " + output);
                var pid = Regex.Match(output, @"SQL Server stand-in listening .*\(pid (\d+)");
                sqlServerPid = pid.Success ? int.Parse(pid.Groups[1].Value) : 0;
            }
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + Port + "/"), Timeout = TimeSpan.FromMinutes(3) };
            // The first request compiles the site's resources; nginx answers 502 until the server listens.
            for (int attempt = 0; attempt < 120 && Client.GetAsync("Account/Logon").Result.StatusCode == System.Net.HttpStatusCode.BadGateway; attempt++)
            {
                Thread.Sleep(500);
            }
        }

        public HttpClient Client { get; private set; }

        public void Dispose()
        {
            Client.Dispose();
            foreach (var pidFile in new[] { "nginx.pid", "fastcgi.pid" })
            {
                Kill(File.Exists(Path.Combine(runFolder, pidFile)) ? int.Parse(File.ReadAllText(Path.Combine(runFolder, pidFile)).Trim()) : 0);
            }
            Kill(sqlServerPid);
        }

        /// <summary>
        /// Ends a process the fixture started with SIGTERM, so nginx's master takes its workers
        /// along.
        /// </summary>
        private static void Kill(int pid)
        {
            if (pid > 0)
            {
                Process.Start("kill", pid.ToString()).WaitForExit();
            }
        }
    }
}
