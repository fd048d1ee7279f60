/*
 * Checks that FileStorageProxy.StoreFile writes the given bytes into the given folder under the
 * given name, that GetFile builds a path from a prefix and a name, and that a name reaching
 * outside the folder is rejected with ArgumentException. The test works in a temporary folder with
 * a unique name and deletes it in finally, so a failed assertion still cleans up.
 */
using System;
using System.IO;
using NorbeVex.ServiceProxies.ViewManagement;
using Xunit;

namespace NorbeVex.Tests.Services
{
    public class FileStorageTests
    {
        [Fact]
        public void AFileIsStoredInItsFolderAndNamedByItsAddress()
        {
            // The proxy finds the disk store through the service locator's naming rule.
            string folder = Path.Combine(Path.GetTempPath(), "norbevex-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                FileStorageProxy.StoreFile(folder, "logo.png", new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(folder, "logo.png")));
                // GetFile is given "/themes" and "logo.png" and must return the two joined by a
                // slash.
                Assert.Equal("/themes/logo.png", FileStorageProxy.GetFile("/themes", "logo.png"));

                // A name may not leave the folder.
                Assert.Throws<ArgumentException>(() => FileStorageProxy.StoreFile(folder, "../logo.png", new byte[] { 1 }));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
