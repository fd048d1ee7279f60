using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace NorbeVex.DataBackup.Model
{
    /// <summary>
    /// This enum holds the export data format.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ExportDataFormat
    {
        /// <summary>
        /// Export data in CSV format
        /// </summary>
        [EnumMember]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CSV")]
        CSV=0,
        /// <summary>
        /// Export data in XML format
        /// </summary>
        [EnumMember]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "XML")]
        XML=1,
        /// <summary>
        /// Export data in SQL format
        /// </summary>
        [EnumMember]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SQL")]
        SQL=2
    }
}
