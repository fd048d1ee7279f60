using System;
using System.Runtime.Serialization;

namespace NorbeVex.Notification.NotificationManager
{
    /// <summary>
    /// Will be rised when the duplicate notification name is found in the notification details.
    /// </summary>
    [Serializable]
    public class DuplicateNotificationNameException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateNotificationNameException">DuplicateNotificationNameException</see> class.
        /// </summary>
        public DuplicateNotificationNameException()
            : base()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateNotificationNameException">DuplicateNotificationNameException</see> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public DuplicateNotificationNameException(string message)
            : base(message)
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateNotificationNameException">DuplicateNotificationNameException</see> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DuplicateNotificationNameException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateNotificationNameException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected DuplicateNotificationNameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
