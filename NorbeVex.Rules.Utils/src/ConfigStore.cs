using System;
using System.Collections.Generic;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// An XML configuration file read as a tree: Data (also named DataRoot) is its document
    /// element, and its child nodes are the entries the subclasses read.
    /// </summary>
    public class ConfigFile
    {
        public string FileName { get; private set; }

        public IHierarchicalData Data { get; private set; }

        public IHierarchicalData DataRoot
        {
            get { return Data; }
        }

        public ConfigFile()
        {
        }

        public ConfigFile(string filename)
        {
            Load(filename);
        }

        /// <summary>
        /// Reads the file; a file that does not exist leaves Data empty (null).
        /// </summary>
        public bool Load(string filename)
        {
            FileName = filename;
            var file = new XmlFile();
            if (!file.Load(filename))
            {
                return false;
            }
            Data = file.Document;
            return true;
        }
    }

    public class ConfigFileList : List<ConfigFile>
    {
    }

    /// <summary>
    /// A store of configuration files of one kind.
    /// </summary>
    public interface IConfigStore
    {
        LogSession Log { get; set; }

        ConfigFileList GetConfigFiles<T>() where T : ConfigFile, new();
    }

    /// <summary>
    /// The .config files of a folder; a folder that does not exist holds none.
    /// </summary>
    public class ConfigFileSystemStore : IConfigStore
    {
        private readonly FileSystemRepository folder;

        public ConfigFileSystemStore(string folderPath)
        {
            folder = new FileSystemRepository(folderPath);
        }

        public LogSession Log { get; set; }

        public ConfigFileList GetConfigFiles<T>() where T : ConfigFile, new()
        {
            var list = new ConfigFileList();
            if (!System.IO.Directory.Exists(folder.FolderPath))
            {
                return list;
            }
            foreach (string file in folder.GetFiles(".config"))
            {
                var config = new T();
                try
                {
                    config.Load(file);
                    list.Add(config);
                }
                catch (Exception ex)
                {
                    if (Log != null)
                    {
                        Log.Exception(ex, "while reading config file " + file);
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// The plug-ins of the dlls of a folder; a folder that does not exist holds none.
    /// </summary>
    public class PluginFileSystemStore : IPluginStore
    {
        private readonly FileSystemRepository folder;

        public PluginFileSystemStore(string folderPath)
        {
            folder = new FileSystemRepository(folderPath);
        }

        public LogSession Log { get; set; }

        public PluginList<T> GetPlugins<T>()
        {
            var list = new PluginList<T>();
            if (System.IO.Directory.Exists(folder.FolderPath))
            {
                foreach (string dll in folder.GetDlls())
                {
                    list.AddRange(PluginLoader.LoadPlugins<T>(dll, Log));
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Paths of the files a configuration names.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// The path taken relative to the base folder; a rooted path stays as it is.
        /// </summary>
        public static string Combine(string basePath, string path)
        {
            return System.IO.Path.Combine(basePath ?? string.Empty, path ?? string.Empty);
        }
    }

    /// <summary>
    /// Measures the time a step of the rules takes, for the performance traces.
    /// </summary>
    public class Timer
    {
        private readonly System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

        public void Start()
        {
            watch.Restart();
        }

        public void Stop()
        {
            watch.Stop();
        }

        public string DurationString
        {
            get { return watch.Elapsed.TotalMilliseconds.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " ms"; }
        }
    }
}
