/*
 * Declares one exception type per scheduler area (jobs, schedules, event schedules, event details,
 * schedule-job mapping, job audit, event activity, duplicate event names), each deriving from
 * BaseException so callers can catch a specific failure or the shared base. Each is marked
 * serializable, and most also expose a protected constructor that runtime serialization uses to
 * rebuild the exception, passing its data to the base.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Raised for job failures; the inner-exception constructor keeps the original cause attached.
    /// </summary>
    [Serializable]
    public class JobException : BaseException
    {
        public JobException() : base() { }
         public JobException(string message) : base(message) { }
        public JobException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Called by runtime serialization when deserializing; the type adds no fields, so
        /// forwarding to the base is all it needs.
        /// </summary>
        protected JobException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }
    }
    /// <summary>
    /// Schedule failures, with the same four constructors as JobException.
    /// </summary>
    [Serializable]
    public class ScheduleException : BaseException
    {
        public ScheduleException() : base() { }

        public ScheduleException(string message) : base(message) { }
        public ScheduleException(string message, Exception innerException) : base(message, innerException) { }
        protected ScheduleException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }
       
    };
    [Serializable]
    public class EventScheduleException : BaseException
    {
        public EventScheduleException() : base() { }
        public EventScheduleException(string message) : base(message) { }
        public EventScheduleException(string message, Exception innerException) : base(message, innerException) { }
        protected EventScheduleException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }
    };
    [Serializable]
    public class EventDetailsException : BaseException
    {
        public EventDetailsException() : base() { }
        public EventDetailsException(string message) : base(message) { }
        public EventDetailsException(string message, Exception innerException) : base(message, innerException) { }
        protected EventDetailsException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }
    };
    /// <summary>
    /// Offers the no-argument, message and message-with-inner-exception constructors only.
    /// </summary>
    [Serializable]
    public class ScheduleJobsException : BaseException
    {
        public ScheduleJobsException() : base() { }

        public ScheduleJobsException(string message) : base(message) { }

        public ScheduleJobsException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Job audit failures, with the same three public constructors as ScheduleJobsException.
    /// </summary>
    [Serializable]
    public class JobAuditException : BaseException
    {
        public JobAuditException() : base() { }

        public JobAuditException(string message) : base(message) { }

        public JobAuditException(string message, Exception innerException) : base(message, innerException) { }
       
    }

    /// <summary>
    /// Event activity failures, with the full constructor set including the serialization one.
    /// </summary>
    [Serializable]
    public class EventActivityException : BaseException
    {
        public EventActivityException() : base() { }
        public EventActivityException(string message) : base(message) { }
        public EventActivityException(string message, Exception innerException) : base(message, innerException) { }
        protected EventActivityException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }
    }
/// <summary>
/// Signals that an event name is already taken; it has only the no-argument, message and
/// serialization constructors, so no inner exception can be attached.
/// </summary>
[Serializable]
    public class DuplicateEventNameException : BaseException
    {
        public DuplicateEventNameException() : base() { }
        public DuplicateEventNameException(string message) : base(message) { }      
        protected DuplicateEventNameException(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }
    }
}
