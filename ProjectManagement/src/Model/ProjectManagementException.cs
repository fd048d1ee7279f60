/*
 * Defines the module's exception types. Each derives from BaseException and offers parameterless,
 * message-only and message-plus-inner-exception constructors, all forwarding to the base. Separate
 * types let callers catch specific conditions, such as a duplicate name or a record still
 * referenced, by type.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace ProjectManagement.Model
{
    /// <summary>
    /// General-purpose exception for the project module.
    /// </summary>
    public class ProjectManagementException : BaseException
    {
        public ProjectManagementException()
            : base()
        {
        }

        public ProjectManagementException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the caught exception as the inner exception, so the original stack trace survives.
        /// </summary>
        public ProjectManagementException(String message, Exception ex)
            : base(message, ex)
        {
        }
    }

    /// <summary>
    /// Named for a project name that already exists; it does not derive from
    /// ProjectManagementException.
    /// </summary>
    public class DuplicateProjectNameException : BaseException
    {
        public DuplicateProjectNameException()
            : base()
        {
        }

        public DuplicateProjectNameException(string message)
            : base(message)
        {
        }

        public DuplicateProjectNameException(String message, Exception ex)
            : base(message, ex)
        {
        }
    }

    /// <summary>
    /// The attribute silences analyzer rule CA2237 for this class only.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable")]
    public class ProjectReferredException : BaseException {
        public ProjectReferredException()
            : base() {
        }

        public ProjectReferredException(string message)
            : base(message) {
        }

        public ProjectReferredException(String message, Exception ex)
            : base(message, ex) {
        }
    }

    /// <summary>
    /// Task-name counterpart of DuplicateProjectNameException.
    /// </summary>
    public class DuplicateProjectTaskName : BaseException
    {
        public DuplicateProjectTaskName()
            : base()
        {
        }

        public DuplicateProjectTaskName(string message)
            : base(message)
        {
        }

        public DuplicateProjectTaskName(String message, Exception ex)
            : base(message, ex)
        {
        }
    }

    /// <summary>
    /// Named for a project task that is still referenced elsewhere.
    /// </summary>
    public class ProjectTaskReferredException : BaseException {
        public ProjectTaskReferredException()
            : base() {
        }

        public ProjectTaskReferredException(string message)
            : base(message) {
        }

        public ProjectTaskReferredException(String message, Exception ex)
            : base(message, ex) {
        }
    }

    /// <summary>
    /// Named for a task that already has an assignment.
    /// </summary>
    public class TaskAssignedException : BaseException
    {
        public TaskAssignedException()
            : base()
        {
        }

        public TaskAssignedException(string message)
            : base(message)
        {
        }

        public TaskAssignedException(String message, Exception ex)
            : base(message, ex)
        {
        }
    }

    /// <summary>
    /// Named for an employee task that has been deleted.
    /// </summary>
    public class EmployeeTaskDeletedException : BaseException
    {
        public EmployeeTaskDeletedException()
            : base()
        {
        }

        public EmployeeTaskDeletedException(string message)
            : base(message)
        {
        }

        public EmployeeTaskDeletedException(String message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
