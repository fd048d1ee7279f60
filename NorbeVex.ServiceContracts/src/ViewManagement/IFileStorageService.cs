using System.ServiceModel;

namespace NorbeVex.ServiceContracts.ViewManagement
{
    /// <summary>
    /// File Manager Interface
    /// </summary>
    [ServiceContract]
    public interface IFileStorageService
    {
        /// <summary>
        /// Stores the file.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="content">The content.</param>
        [OperationContract]
        void StoreFile(string location, string fileName, byte[] content);

        /// <summary>
        /// Stores the file.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="index">The index.</param>
        [OperationContract(Name = "StoreFileByIndex")]
        void StoreFile(string location, string fileName, int index);

        /// <summary>
        /// Gets the file.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="fileName">Name of the file.</param>
        [OperationContract]
        string GetFile(string location, string fileName);
    }
}
