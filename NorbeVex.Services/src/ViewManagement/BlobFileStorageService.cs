/*
 * Stores and looks up files as blobs in one Azure blob container. Both StoreFile overloads and
 * GetFile get that container through GetBlobContainer, which resolves the container name and
 * storage connection string and makes sure the container exists before returning it. One overload
 * uploads a file posted with the current HTTP request, and the other uploads a byte array. GetFile
 * makes blobs publicly readable and returns the URI of the blob whose name matches.
 * Role-environment and storage failures are rethrown as ViewMetaDataException with the original
 * exception kept as the inner exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using NorbeVex.ServiceContracts.ViewManagement;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.ServiceRuntime;
using Microsoft.WindowsAzure.StorageClient;

namespace NorbeVex.Services.ViewManagement
{
    /// <summary>
    /// File storage service in Azure blob storage.
    /// </summary>
    public class BlobFileStorageService : IFileStorageService
    {
        /// <summary>
        /// App setting key whose value names the container; GetBlobContainer falls back to a fixed
        /// name when it is unset.
        /// </summary>
        private const string DefaultContainerName = "DefaultContainerName";
        /// <summary>
        /// Key looked up in the role configuration when a role is running, otherwise in app
        /// settings, to get the storage connection string.
        /// </summary>
        private const string DefaultDataConnectionString = "DataConnectionString";

        /// <summary>
        /// Store file uploaded from local machine (to the Azure storage)
        /// </summary>
        /// <param name="location">correct container name</param>
        /// <param name="fileName">the original file name</param>
        /// <param name="index">file index</param>
        public void StoreFile(string location, string fileName, int index)
        {
            // Negative indexes fail here, before the try block, so the caller gets a plain
            // ArgumentException rather than a ViewMetaDataException.
            if (index < 0)
            {
                string error =
                    string.Format(CultureInfo.InvariantCulture,
                                  "Index is invalid - index:{0}",
                                  index);
                throw new ArgumentException(error, "index");
            }

            try
            {
                // Reads the uploaded files of HttpContext.Current, so this overload depends on
                // being called while an ASP.NET request is being served.
                HttpRequestBase request = new HttpRequestWrapper(HttpContext.Current.Request);
                // Valid indexes run from 0 to Files.Count - 1. With two posted files, index 2
                // throws here, and since no catch clause below handles
                // ArgumentOutOfRangeException, it reaches the caller unwrapped.
                if (request.Files.Count <= index)
                {
                    string error =
                        string.Format(CultureInfo.InvariantCulture,
                                      "Index is out of range - index:{0}",
                                      index);
                    throw new ArgumentOutOfRangeException("index", error);
                }
                HttpPostedFileBase postedFile = request.Files.Get(index);
                CloudBlobContainer blobContainer = GetBlobContainer();
                blobContainer.CreateIfNotExist();
                // The blob is named after the fileName argument as given, not after the posted
                // file's own name.
                CloudBlob blob = blobContainer.GetBlobReference(fileName);
                // When no posted file is returned, the method ends without uploading, although the
                // container has already been created.
                if (postedFile != null)
                {
                    blob.UploadFromStream(postedFile.InputStream);
                }
            }
            catch (RoleEnvironmentException fe)
            {
                // Each of the four catch clauses wraps its exception the same way; any other
                // exception type propagates unchanged.
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
            catch (StorageClientException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
            catch (StorageException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
            catch (CloudDriveException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
        }

        /// <summary>
        /// Get the file (Blob) URI
        /// </summary>
        /// <param name="location">correct container name</param>
        /// <param name="fileName">the original file name</param>        
        /// <returns>the file URI that exists in the blob container</returns>
        public string GetFile(string location, string fileName)
        {
            try
            {
                var container = GetBlobContainer();
                // Switches the container to blob-level public access on every call, so the
                // returned URI can be read anonymously while the container listing itself stays
                // private.
                SetPermission(container);

                var items = container.ListBlobs().ToList();
                if (items != null && items.Count > 0)
                {
                    foreach (var blob in items)
                    {
                        // Matches on the unescaped last URI segment, so a blob whose URI ends in
                        // my%20report.pdf matches the fileName my report.pdf; the first match in
                        // listing order wins.
                        if (Uri.UnescapeDataString(blob.Uri.Segments[blob.Uri.Segments.Length - 1]) == fileName)
                        {
                            return blob.Uri.ToString();
                        }
                    }
                }
            }
            catch (RoleEnvironmentException fe)
            {
                throw new ViewMetaDataException("Exception while fetching file from Blob storage.", fe);
            }
            catch (StorageClientException fe)
            {
                throw new ViewMetaDataException("Exception while fetching file from Blob storage.", fe);
            }
            catch (StorageException fe)
            {
                throw new ViewMetaDataException("Exception while fetching file from Blob storage.", fe);
            }
            catch (CloudDriveException fe)
            {
                throw new ViewMetaDataException("Exception while fetching file from Blob storage.", fe);
            }
            // A name with no matching blob yields an empty string rather than null or an
            // exception.
            return string.Empty;
        }

        private static CloudBlobContainer GetBlobContainer()
        {
            // Used when the DefaultContainerName setting is missing or empty.
            string blobContainerName = "mycontainer";
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings[DefaultContainerName]))
            {
                blobContainerName = System.Configuration.ConfigurationManager.AppSettings[DefaultContainerName];
            }
            // Inside a running Azure role the connection string comes from the role's service
            // configuration; otherwise it comes from app settings.
            string dataConnectionString = Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.IsAvailable ? RoleEnvironment.GetConfigurationSettingValue(DefaultDataConnectionString) : System.Configuration.ConfigurationManager.AppSettings[DefaultDataConnectionString];
            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(dataConnectionString);
            CloudBlobClient blobStorage = storageAccount.CreateCloudBlobClient();
            CloudBlobContainer container = blobStorage.GetContainerReference(blobContainerName);
            // Creating the container here lets every caller assume it exists, including the
            // byte-array overload, which never creates it itself.
            container.CreateIfNotExist();
            return container;
        }

        private static void SetPermission(CloudBlobContainer container)
        {
            BlobContainerPermissions permission = container.GetPermissions();
            permission.PublicAccess = BlobContainerPublicAccessType.Blob;
            container.SetPermissions(permission);
        }

        /// <summary>
        /// Store file from local machine byte array (to the Azure storage)
        /// </summary>
        /// <param name="location">correct container name</param>
        /// <param name="fileName">the original file name</param>
        /// <param name="content">the file content</param>
        public void StoreFile(string location, string fileName, byte[] content)
        {
            try
            {
                CloudBlobContainer blobContainer = GetBlobContainer();
                CloudBlob blob = blobContainer.GetBlobReference(fileName);
                // No index or posted-file lookup is involved here; the whole content array becomes
                // the blob body under fileName.
                blob.UploadByteArray(content);
            }
            catch (RoleEnvironmentException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
            catch (StorageClientException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
            catch (StorageException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
            catch (CloudDriveException fe)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", fe);
            }
        }
    }
}
