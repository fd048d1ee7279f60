using System;
using System.Collections.Generic;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// An object that describes itself in the rules log.
    /// </summary>
    public interface ILoggable
    {
        string ToHtmlLogString();

        string ToLogString();
    }

    /// <summary>
    /// The stored form of a rule part (its text or its XML).
    /// </summary>
    public interface IStorageModel
    {
    }

    /// <summary>
    /// Values kept by name.
    /// </summary>
    public interface IDataCache<T> : IDictionary<string, T>
    {
    }

    /// <summary>
    /// A node of a configuration tree: its name, text and attributes, and its child nodes.
    /// </summary>
    public interface IHierarchicalData : IEnumerable<IHierarchicalData>
    {
        string Name { get; }

        string InnerText { get; }

        string this[string attributeKey] { get; }

        IHierarchicalData getChild(string key);
    }

    /// <summary>
    /// A configuration file read as a tree.
    /// </summary>
    public interface IHierarchicalDataFile : IDisposable
    {
        bool Load(string file);

        IHierarchicalData Document { get; }
    }

    /// <summary>
    /// A folder whose files can be listed.
    /// </summary>
    public interface IFileSystemRepository
    {
        string FolderPath { get; set; }

        string[] GetDlls();

        string[] GetFiles();

        string[] GetFiles(string filerExtension);
    }

    /// <summary>
    /// The plug-ins loaded from an assembly.
    /// </summary>
    public class PluginList<T> : List<T>
    {
    }

    /// <summary>
    /// Values kept by name, typed.
    /// </summary>
    public class DataDictionary<T> : CacheBase<T>
    {
        public DataDictionary()
        {
        }
    }

    /// <summary>
    /// A reference code that changes each time what it stands for changes.
    /// </summary>
    [Serializable]
    public class Checksum
    {
        public Checksum()
        {
            this.Regenerate();
        }

        public string Value { get; set; }

        public void Regenerate()
        {
            this.Value = Guid.NewGuid().ToString("N");
        }
    }
}
