using System;
using System.Runtime.Serialization;

namespace NorbeVex.Notification.NotificationManager
{
    /// <summary>
    /// Will be rised when the error occurred in notification manager
    /// </summary>
    [Serializable]
    public class NotificationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationException">NotificationException</see> class.
        /// </summary>
        public NotificationException()
            : base()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationException">NotificationException</see> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public NotificationException(string message)
            : base(message)
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationException">NotificationException</see> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public NotificationException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected NotificationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
