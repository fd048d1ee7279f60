/*
 * Defines six exception types, each a thin subclass of BaseException whose constructors only
 * forward to the matching base constructor and add no state of their own. None derives from
 * another, so catching PartitionManagementException does not catch the duplicate-name,
 * duplicate-code or duplicate-mapping exceptions; callers must catch each one or BaseException.
 */
using System;

namespace NorbeVex.PartitionManagement.Model
{
    using System;
    using System.Runtime.Serialization;
    using NorbeVex.Library.Exceptions;

    /// <summary>
    /// SerializableAttribute is not inherited, so each type repeats it; without it, serializing an
    /// instance of this exact type fails even though its base is serializable.
    /// </summary>
    [Serializable]
    public class PartitionManagementException : BaseException
    {
        #region Constructor
        public PartitionManagementException()
            : base()
        {
        }

        public PartitionManagementException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the passed exception as the inner exception, so the underlying cause and its stack
        /// trace stay reachable from this one.
        /// </summary>
        public PartitionManagementException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Used when an instance is deserialized and reached by reflection, so it works although
        /// private; it hands the stored data and context to the base constructor.
        /// </summary>
        private PartitionManagementException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
        #endregion
    }

    /// <summary>
    /// Same four-constructor shape as the type above, but it derives from BaseException directly,
    /// not from PartitionManagementException.
    /// </summary>
    [Serializable]
    public class DuplicateDataPartitionNameException : BaseException
    {
        #region Constructor
        public DuplicateDataPartitionNameException()
            : base()
        {
        }

        public DuplicateDataPartitionNameException(string message)
            : base(message)
        {
        }

        public DuplicateDataPartitionNameException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private DuplicateDataPartitionNameException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
        #endregion
    }

    /// <summary>
    /// Distinct from the code clash below, so callers can tell a repeated module name apart from a
    /// repeated module code.
    /// </summary>
    [Serializable]
    public class DuplicateDataModuleNameException : BaseException
    {
        #region Constructor
        public DuplicateDataModuleNameException()
            : base()
        {
        }

        public DuplicateDataModuleNameException(string message)
            : base(message)
        {
        }

        public DuplicateDataModuleNameException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private DuplicateDataModuleNameException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
        #endregion
    }

    /// <summary>
    /// Covers a repeated module code, kept separate from the repeated module name above.
    /// </summary>
    [Serializable]
    public class DuplicateDataModuleCodeException : BaseException
    {
        #region Constructor
        public DuplicateDataModuleCodeException()
            : base()
        {
        }

        public DuplicateDataModuleCodeException(string message)
            : base(message)
        {
        }

        public DuplicateDataModuleCodeException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private DuplicateDataModuleCodeException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
        #endregion
    }

    /// <summary>
    /// Like its siblings, it adds no members, so only its type tells a handler which value clashed.
    /// </summary>
    [Serializable]
    public class DuplicateDataServerNameException : BaseException
    {
        #region Constructor
        public DuplicateDataServerNameException()
            : base()
        {
        }

        public DuplicateDataServerNameException(string message)
            : base(message)
        {
        }

        public DuplicateDataServerNameException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private DuplicateDataServerNameException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
        #endregion
    }

    [Serializable]
    public class DuplicateMappingException : BaseException
    {
        #region Constructor
        public DuplicateMappingException()
            : base()
        {
        }

        public DuplicateMappingException(string message)
            : base(message)
        {
        }

        public DuplicateMappingException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Mirrors the other deserialization constructors; every type here needs its own, since
        /// constructors are not inherited.
        /// </summary>
        private DuplicateMappingException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
        #endregion
    }
}
