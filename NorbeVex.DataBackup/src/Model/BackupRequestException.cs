/*
 * An exception type for backup request errors, adding nothing to BaseException beyond the standard
 * constructor set.
 */
using NorbeVex.Library.Exceptions;

using System;
using System.Runtime.Serialization;


namespace NorbeVex.DataBackup.Model
{
    [Serializable]
    public class BackupRequestException : BaseException
    {
        public BackupRequestException()
            : base()
        {
        }

        public BackupRequestException(string message)
            : base(message)
        {
        }

        public BackupRequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets a [Serializable] exception be rebuilt from serialized data.
        /// </summary>
        protected BackupRequestException(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {
        }
    }
}
