using System;
using NorbeVex.Library.Exceptions;


namespace NorbeVex.ServiceContracts.DataManagement
{
    /// <summary>
    /// Raised for data management faults in general; the more specific types below let callers
    /// handle each case on its own.
    /// </summary>
    [Serializable]
    public class DataManagementException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/
        public DataManagementException() { }
        public DataManagementException(string message, Exception innerException)
            : base(message, innerException) { }
        public DataManagementException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Raised when a field name is not unique.
    /// </summary>
    [Serializable]
    public class FieldNameUniquenessException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/
        public FieldNameUniquenessException() { }
        public FieldNameUniquenessException(string message, Exception innerException)
            : base(message, innerException) { }
        public FieldNameUniquenessException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Raised for an unsupported field type; it has no inner-exception constructor.
    /// </summary>
    [Serializable]
    public class InvalidFieldTypeException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/
        public InvalidFieldTypeException() { }
        public InvalidFieldTypeException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Raised for foreign key problems; it has no message-only constructor.
    /// </summary>
    [Serializable]
    public class ForeignKeyException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/
        public ForeignKeyException() { }
        public ForeignKeyException(string message, Exception innerException)
            : base(message, innerException) { }
    }

	/// <summary>
	/// Raised when a maximum limit is reached.
	/// </summary>
	[Serializable]
    public class MaximumLimitException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/
        public MaximumLimitException() { }
        public MaximumLimitException(string message, Exception innerException)
            : base(message, innerException) { }
        public MaximumLimitException(string message)
            : base(message) { }
    }

	/// <summary>
	/// Raised when an item is already assigned.
	/// </summary>
	[Serializable]
    public class AlreadyAssignedException : BaseException
	{
		/**
         * To create the constructor as defining the exception message.
         **/
		public AlreadyAssignedException() { }
		public AlreadyAssignedException(string message, Exception innerException)
			: base(message, innerException) { }
		public AlreadyAssignedException(string message)
			: base(message) { }
	}

	/// <summary>
	/// Raised when a value cannot be converted between data types.
	/// </summary>
	[Serializable]
    public class InvalidDataTypeConversionException : BaseException
	{
		/**
		 * To create the constructor as defining the exception message.
		 **/
		public InvalidDataTypeConversionException() { }
		public InvalidDataTypeConversionException(string message, Exception innerException)
			: base(message, innerException) { }
		public InvalidDataTypeConversionException(string message)
			: base(message) { }
	}

	/// <summary>
	/// Raised for field metadata faults.
	/// </summary>
	[Serializable]
    public class FieldMetaException : BaseException
	{
		/**
		 * To create the constructor as defining the exception message.
		 **/
		public FieldMetaException() { }
		public FieldMetaException(string message, Exception innerException)
			: base(message, innerException) { }
		public FieldMetaException(string message)
			: base(message) { }
	}
}
