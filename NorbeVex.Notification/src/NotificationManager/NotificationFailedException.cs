using System;
using System.Runtime.Serialization;

namespace NorbeVex.Notification.NotificationManager
{
    /// <summary>
    /// Will be rised when notification Failed
    /// </summary>
    [Serializable]
    public class NotificationFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationFailedException">NotificationFailedException</see> class.
        /// </summary>
        public NotificationFailedException()
            : base()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationFailedException">NotificationFailedException</see> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public NotificationFailedException(string message)
            : base(message)
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationFailedException">NotificationFailedException</see> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public NotificationFailedException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationFailedException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected NotificationFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
