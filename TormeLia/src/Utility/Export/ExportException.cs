using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.Util.Library.Export
{
    /// <summary>
    /// A result could not be written in the export format asked for.
    /// </summary>
    [Serializable]
    public class ExportException : BaseException
    {
        public ExportException()
        { }

        public ExportException(string message)
            : base(message)
        { }

        public ExportException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public ExportException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}
