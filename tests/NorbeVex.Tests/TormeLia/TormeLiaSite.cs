using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// A program started as the README starts it (its run script, on a port of the tests), stopped
    /// again when the tests are done.
    /// </summary>
    public abstract class StartedSite : IDisposable
    {
        private readonly string runFolder;
        private readonly int sqlServerPid;

        protected StartedSite(string script, string name, int port, string firstPath)
        {
            runFolder = "/tmp/" + name + "-" + port;
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, script)))
            {
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            }
            var start = new ProcessStartInfo("bash", script + " " + port)
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var run = Process.Start(start))
            {
                string output = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                if (run.ExitCode != 0) throw new InvalidOperationException(script + " (nginx, fastcgi-mono-server4) could not start the site: " + output);
                var pid = Regex.Match(output, @"SQL Server stand-in listening .*\(pid (\d+)");
                sqlServerPid = pid.Success ? int.Parse(pid.Groups[1].Value) : 0;
            }
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + port + "/"), Timeout = TimeSpan.FromMinutes(3) };
            // The first request compiles the site's resources; nginx answers 502 until the server listens.
            for (int attempt = 0; attempt < 120 && Client.GetAsync(firstPath).Result.StatusCode == System.Net.HttpStatusCode.BadGateway; attempt++)
            {
                Thread.Sleep(500);
            }
        }

        protected string Root { get; private set; }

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

    /// <summary>The TormeLia site (run-tormelia.sh), here on port 18080.</summary>
    public sealed class TormeLiaSite : StartedSite
    {
        public const int Port = 18080;

        public TormeLiaSite() : base("run-tormelia.sh", "tormelia", Port, "Account/Logon")
        {
        }
    }

    /// <summary>The services application (run-services.sh), here on port 18082.</summary>
    public sealed class ServicesSite : StartedSite
    {
        public const int Port = 18082;

        public ServicesSite() : base("run-services.sh", "services", Port, "UserSettingsService.svc/GetUserSettings/1")
        {
        }
    }
}
