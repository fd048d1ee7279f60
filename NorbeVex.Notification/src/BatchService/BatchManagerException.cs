using System;
using System.Runtime.Serialization;

namespace NorbeVex.Notification.BatchService
{
    /// <summary>
    /// Represents the exception class for Batch Manager
    /// </summary>
    [Serializable]
    public class BatchManagerException : Exception
    {
        #region Constructors

        ///<summary>
        ///</summary>
        public BatchManagerException()
        { }
        
        ///<summary>
        ///</summary>
        ///<param name="message"></param>
        public BatchManagerException(string message) : base(message)
        { }
        
        ///<summary>
        ///</summary>
        ///<param name="message"></param>
        ///<param name="innerException"></param>
        public BatchManagerException(string message, Exception innerException)
            : base(message, innerException)
        { }
        
        ///<summary>
        ///</summary>
        ///<param name="info"></param>
        ///<param name="context"></param>
        protected BatchManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}
