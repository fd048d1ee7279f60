using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;

using NorbeVex.ServiceContracts.ViewManagement;
using System.Configuration;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.ServiceRuntime;


namespace NorbeVex.Azure.SDK.Blob
{
    /// <summary>
    /// Stores and locates files by name in one blob container; the location argument is accepted
    /// but not read by any method.
    /// </summary>
    public class BlobFileStorageService : IFileStorageService
    {
        #region Configuration

        /// <summary>
        /// Container Name
        /// </summary>
        public string ContainerName { get; set; }
        #endregion

        #region Variables

        /// <summary>
        /// Default Container Name
        /// </summary>
        private const string DefaultContainerName = "DefaultContainerName";

        /// <summary>
        /// Default DataConnectionString
        /// </summary>
        private const string DefaultDataConnectionString = "DataConnectionString";
        #endregion

        #region Public Methods

        /// <summary>
        /// Upload Logo in Blob Storage
        /// </summary>
        public void StoreFile(string location, string fileName, int index)
        {

            // Negative indexes are rejected before the request is touched, so they never reach the
            // Files lookup.
            if (index < 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Index is invalid - index:{0}", index), "index");
            }

            // Any failure inside, including the range check and a missing HttpContext, is rethrown
            // as ViewMetaDataException, so callers never see ArgumentOutOfRangeException directly.
            try
            {
                //Get the file posted in the current request
                HttpRequestBase request = new HttpRequestWrapper(HttpContext.Current.Request);

                // Files.Count bounds the index; with two posted files, index 2 or more throws
                // here.
                if (request.Files.Count <= index)
                {
                    string exceptionMsg = string.Format(CultureInfo.InvariantCulture, "Index is out of range - index:{0}", index);
                    throw new ArgumentOutOfRangeException("index", exceptionMsg);
                }

                var file = request.Files.Get(index);

                //Create the Storage Account Information
                CloudBlobContainer container = GetBlobContainer(ContainerName);

                //Create the Container if it does not exist
                container.CreateIfNotExists();

                //Get a reference to blob
                CloudBlockBlob blob = container.GetBlockBlobReference(fileName);

                // When the slot holds no file, nothing is uploaded and the call returns without
                // error, though the container may already have been created.
                if (file != null)
                {
                    //Upload the file stream to the blob
                    blob.UploadFromStream(file.InputStream);
                }
            }
            catch (StorageException ex)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", ex);
            }
            catch (Exception ex)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", ex);
            }
        }

        /// <summary>
        /// Fetch the logo from blob
        /// </summary>
        public string GetFile(string location, string fileName)
        {
            try
            {
                //Create the Storage Account Information
                CloudBlobContainer container = GetBlobContainer(ContainerName);

                // Every lookup sets the container to blob-level public access, so the returned
                // address can be read anonymously; this is a write to the container on each call.
                SetPermission(container);

                //Fetch all the blob item
                List<IListBlobItem> blobItems = container.ListBlobs().ToList();

                //Get the blob using filename
                if (blobItems != null && blobItems.Count > 0)
                {
                    foreach (var logoItem in blobItems)
                    {
                        // Only the last URI segment is compared, so a blob stored under a virtual
                        // directory matches by its bare name, and the first match in listing order
                        // wins.
                        if (Uri.UnescapeDataString(logoItem.Uri.Segments[logoItem.Uri.Segments.Length - 1]) == fileName)
                        {
                            return logoItem.Uri.ToString();
                        }
                    }
                }

            }

            catch (StorageException ex)
            {
                throw new ViewMetaDataException("Exception while fetching file from Blob storage.", ex);
            }
            catch (Exception ex)
            {
                throw new ViewMetaDataException("Exception while fetching file from Blob storage.", ex);
            }

            // An empty string, not null or an exception, signals that no blob with that name
            // exists.
            return string.Empty;
        }
        #endregion

        #region Private Methods
        /// <summary>
        ///Get the blob container
        /// </summary>
        /// <param name="containerName">container name</param>
        /// <returns>Container Name</returns>
        private static CloudBlobContainer GetBlobContainer(string containerName)
        {

            // A non-empty DefaultContainerName app setting always overrides the name passed in, so
            // ContainerName only takes effect when that setting is missing or empty.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[DefaultContainerName]))
            {
                containerName = ConfigurationManager.AppSettings[DefaultContainerName];
            }

            //Retrieve storage account from connection-string.
            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(ConfigurationManager.AppSettings[DefaultDataConnectionString]);

            //Create the blob client.
            CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();

            //Retrieve a reference to a container.
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);

            //Create the container if it does not exist
            container.CreateIfNotExists();

            return container;
        }
        /// <summary>
        /// Set Container Permission
        /// </summary>
        private static void SetPermission(CloudBlobContainer container)
        {
            //Get existing containter permission
            BlobContainerPermissions containerPermissions = container.GetPermissions();

            // Blob access allows reading individual blobs by address without allowing the
            // container to be listed anonymously.
            containerPermissions.PublicAccess = BlobContainerPublicAccessType.Blob;

            container.SetPermissions(containerPermissions);
        }

        #endregion
        #region IFileStorageService Members


        public void StoreFile(string location, string fileName, byte[] content)
        {
            try
            {
                //Create the Storage Account Information
                CloudBlobContainer container = GetBlobContainer(ContainerName);

                //get a reference to blob
                CloudBlockBlob blob = container.GetBlockBlobReference(fileName);

                // A null content array fails here and is rethrown as ViewMetaDataException; an
                // existing blob with the same name is overwritten.
                blob.UploadFromByteArray(content, 0, content.Length);

            }
            catch (RoleEnvironmentException ex)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", ex);
            }
            catch (StorageException ex)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", ex);

            }
            catch (Exception ex)
            {
                throw new ViewMetaDataException("Exception while upload file in Blob storage.", ex);
            }
        }
        #endregion
    }
}
