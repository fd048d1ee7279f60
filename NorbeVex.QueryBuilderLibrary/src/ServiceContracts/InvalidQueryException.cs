using System;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// A query definition that cannot be run as it stands.
    /// </summary>
    [Serializable]
    public class InvalidQueryException : QueryBuilderException
    {
        public InvalidQueryException()
        { }

        public InvalidQueryException(string message)
            : base(message)
        { }

        public InvalidQueryException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public InvalidQueryException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}
