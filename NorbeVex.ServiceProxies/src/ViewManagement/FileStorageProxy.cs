/*
 * Hands file writes and reads, addressed by a location and a file name, to the IFileStorageService
 * from the ServiceLocator. The class is stateless and resolves the service on every call.
 */
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.Library;

namespace NorbeVex.ServiceProxies.ViewManagement
{
    public static class FileStorageProxy
    {
        public static void StoreFile(string location, string fileName, byte[] content)
        {
            ((IFileStorageService)ServiceLocator.GetServiceImplementation(typeof(IFileStorageService))).StoreFile(location, fileName, content);
        }

        /// <summary>
        /// Takes an int index in place of byte content; what the index selects is left to the
        /// service overload.
        /// </summary>
        public static void StoreFile(string location, string fileName, int index)
        {
            ((IFileStorageService)ServiceLocator.GetServiceImplementation(typeof(IFileStorageService))).StoreFile(location, fileName, index);
        }


        public static string GetFile(string location, string fileName)
        {
            return ((IFileStorageService)ServiceLocator.GetServiceImplementation(typeof(IFileStorageService))).GetFile(location, fileName);
        }
    }
}
