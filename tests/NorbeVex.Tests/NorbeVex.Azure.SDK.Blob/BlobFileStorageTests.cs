using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NorbeVex.Azure.SDK.Blob;
using Xunit;

namespace NorbeVex.Tests.AzureBlob
{
    /// <summary>
    /// The Azure blob storage emulator (npm's Azurite, installed on first use) at the address of
    /// the tests' DataConnectionString.
    /// </summary>
    public sealed class Azurite : IDisposable
    {
        private readonly Process process;

        public Azurite()
        {
            string folder = Path.Combine(Path.GetTempPath(), "norbevex-azurite");
            string blob = Path.Combine(folder, "node_modules", ".bin", "azurite-blob");
            // The install runs only when the launcher script is missing, so later runs on the same
            // machine reuse the earlier install; WaitForExit blocks until npm ends.
            if (!File.Exists(blob))
            {
                Directory.CreateDirectory(folder);
                Run("npm", "install --no-audit --no-fund --silent --prefix " + folder + " azurite@3.37.0").WaitForExit();
            }

            // A new data folder for each fixture keeps the blobs of one run apart from those of
            // earlier runs.
            string data = Path.Combine(folder, "data-" + Guid.NewGuid().ToString("N"));
            this.process = Run(blob, "--blobHost 127.0.0.1 --blobPort 10100 --location " + data + " --skipApiVersionCheck --loose --silent");
            // Up to 101 connection attempts, 200 ms apart (about 20 seconds in all), before the
            // last SocketException is rethrown.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 10100).Close();
                    return;
                }
                catch (SocketException)
                {
                    if (attempt == 100) throw;
                    Thread.Sleep(200);
                }
            }
        }

        private static Process Run(string file, string arguments)
        {
            return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
        }

        public void Dispose()
        {
            // Dispose only kills the emulator; the install and data folders stay in the temp
            // folder.
            this.process.Kill();
        }
    }

    /// <summary>Files stored as blobs and found again by their name.</summary>
    public class BlobFileStorageTests : IClassFixture<Azurite>
    {
        [Fact]
        public void StoredFileIsFoundByItsNameAtAnAddressThatServesItsContent()
        {
            var storage = new BlobFileStorageService { ContainerName = "logos" };
            // A new Guid in each name keeps blobs from earlier runs or other tests from matching.
            string name = "logo-" + Guid.NewGuid().ToString("N") + ".txt";
            storage.StoreFile(string.Empty, name, Encoding.UTF8.GetBytes("tenant logo"));

            string address = storage.GetFile(string.Empty, name);

            Assert.StartsWith("http://127.0.0.1:10100/devstoreaccount1/logos/", address);
            using (var client = new WebClient())
            {
                Assert.Equal("tenant logo", client.DownloadString(address));
            }

            // A name that was not stored gives an empty string rather than an address or an
            // exception.
            Assert.Equal(string.Empty, storage.GetFile(string.Empty, "missing.txt"));
        }

        [Fact]
        public void FileWhoseNameHasASpaceIsFound()
        {
            var storage = new BlobFileStorageService { ContainerName = "logos" };
            // The name holds spaces, which cannot stand unencoded in the blob's address; this test
            // only checks that an address comes back at all.
            string name = "tenant logo " + Guid.NewGuid().ToString("N") + ".txt";
            storage.StoreFile(string.Empty, name, Encoding.UTF8.GetBytes("tenant logo"));

            Assert.NotEqual(string.Empty, storage.GetFile(string.Empty, name));
        }
    }
}
