using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace NorbeVex.Tests.AuthorizationServer
{
    /// <summary>
    /// The authorization server started as the README starts it (run-authserver.sh, here on port
    /// 18081), stopped again when the tests are done.
    /// </summary>
    public sealed class AuthServerSite : IDisposable
    {
        public const int Port = 18081;
        private readonly string runFolder = "/tmp/authserver-" + Port;
        private readonly int sqlServerPid;
        private readonly string root;

        public AuthServerSite()
        {
            root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "run-authserver.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            var start = new ProcessStartInfo("bash", "run-authserver.sh " + Port)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var script = Process.Start(start))
            {
                string output = script.StandardOutput.ReadToEnd();
                script.WaitForExit();
                if (script.ExitCode != 0) throw new InvalidOperationException("run-authserver.sh (nginx, fastcgi-mono-server4) could not start the server: " + output);
                var pid = Regex.Match(output, @"SQL Server stand-in listening .*\(pid (\d+)");
                sqlServerPid = pid.Success ? int.Parse(pid.Groups[1].Value) : 0;
            }
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + Port + "/"), Timeout = TimeSpan.FromMinutes(3) };
            for (int attempt = 0; attempt < 120 && Client.GetAsync("cache/clearobjectcache").Result.StatusCode == System.Net.HttpStatusCode.BadGateway; attempt++)
            {
                Thread.Sleep(500);
            }
        }

        public HttpClient Client { get; private set; }

        /// <summary>The certificate run-authserver.sh made for the server to sign its tokens with.</summary>
        public string SigningCertificatePath
        {
            get { return Path.Combine(root, "001_NorbeVexAuthorizationServerContr/site/Certificates/authserver.pfx"); }
        }

        public void Dispose()
        {
            Client.Dispose();
            foreach (var pidFile in new[] { "nginx.pid", "fastcgi.pid" })
            {
                Kill(File.Exists(Path.Combine(runFolder, pidFile)) ? int.Parse(File.ReadAllText(Path.Combine(runFolder, pidFile)).Trim()) : 0);
            }
            Kill(sqlServerPid);
        }

        private static void Kill(int pid)
        {
            if (pid > 0)
            {
                Process.Start("kill", pid.ToString()).WaitForExit();
            }
        }
    }
}
