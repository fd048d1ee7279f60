/*
 * Saves an uploaded request file or a byte array to a file in a folder on disk, and builds a
 * retrieval path from a location and a file name. Both store methods add a trailing directory
 * separator to the location and get the target path from GetPathInFolder, which rejects names that
 * resolve outside the folder. Only ArgumentNullException is wrapped in ViewMetaDataException;
 * other exceptions pass through unchanged.
 */
using System;
using System.Web;


using System.IO;
using System.Globalization;
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.Library;

namespace NorbeVex.Services.ViewManagement
{
    /// <summary>
    /// FileStorage
    /// </summary>
    public class FileStorageService : IFileStorageService
    {
        /// <summary>
        /// Used for Storing the upload files
        /// </summary>
        public void StoreFile(string location, string fileName, int index)
        {
            Guard.NullOrEmpty("location", location);
            if (index < 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Index is invalid - index:{0}", index), "index");
            }
            try
            {
                HttpRequestWrapper req = new HttpRequestWrapper(HttpContext.Current.Request);
                // Index must be below the file count: with two uploaded files, index 2 throws.
                if (req.Files.Count <= index)
                {
                    string errmsg = string.Format(CultureInfo.InvariantCulture, "Index is out of range - index:{0}", index);
                    throw new ArgumentOutOfRangeException("index", errmsg);
                }
                HttpPostedFileBase hpf = req.Files.Get(index);
                location = location.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) ? location : location + Path.DirectorySeparatorChar;

                // A null entry from the request is skipped and nothing is written.
                if (hpf != null) hpf.SaveAs(GetPathInFolder(location, fileName));
            }
            catch (ArgumentNullException ex)
            {
                throw new ViewMetaDataException("Exception while upload file.", ex);
            }
        }

        /// <summary>
        /// Used for Retrieving the Uploaded files from the Storage service
        /// </summary>
        public string GetFile(string location, string fileName)
        {
            // Joins with a forward slash rather than the directory separator, so "files" and
            // "a.txt" give "files/a.txt"; no folder check is made here.
            return location.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? location + fileName : location + "/" + fileName;
        }
        /// <summary>
        /// Used for Storing the upload files
        /// </summary>
        public void StoreFile(string location, string fileName, byte[] content)
        {
            Guard.NullOrEmpty("location", location);
            Guard.NullOrEmpty("fileName", fileName);
            try
            {
                location = location.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) ? location : location + Path.DirectorySeparatorChar;
                // FileMode.Create overwrites an existing file with the same name.
                using (FileStream objfilestream = new FileStream(GetPathInFolder(location, fileName), FileMode.Create))
                {
                    objfilestream.Write(content, 0, content.Length);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new ViewMetaDataException("Exception while upload file.", ex);
            }
        }

        /// <summary>
        /// Combines the storage folder and file name, making sure the result lies within the folder
        /// </summary>
        private static string GetPathInFolder(string location, string fileName)
        {
            string baseFolder = Path.GetFullPath(location);
            // The trailing separator stops a sibling folder from passing the prefix check:
            // "C:\data2\x" starts with "C:\data" but not with "C:\data\".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            // A length equal to the base folder means the name resolved to the folder itself, as
            // with ".".
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || fullPath.Length == baseFolder.Length)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "File name is invalid - fileName:{0}", fileName), "fileName");
            }
            return fullPath;
        }
    }
}
