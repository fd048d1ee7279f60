/*
 * Lists the files of one folder, without recursing into subfolders, filtered by extension and
 * returned as paths built from FolderPath.
 */
namespace NorbeVex.Rules.Utils
{
    public class FileSystemRepository : IFileSystemRepository
    {
        public string FolderPath { get; set; }

        public FileSystemRepository(string folderPath)
        {
            FolderPath = folderPath;
        }

        public string[] GetDlls()
        {
            return GetFiles(".dll");
        }

        public string[] GetFiles()
        {
            return GetFiles(".*");
        }

        public string[] GetFiles(string FilerExtension)
        {
            // Accepts the extension with or without a dot: ".dll" and "dll" both become "*.dll",
            // and ".*" becomes "*.*".
            if (FilerExtension.StartsWith("."))
            {
                return System.IO.Directory.GetFiles(FolderPath, "*" + FilerExtension);
            }
            else
            {
                return System.IO.Directory.GetFiles(FolderPath, "*."+FilerExtension);
            }
        }
    }
}
