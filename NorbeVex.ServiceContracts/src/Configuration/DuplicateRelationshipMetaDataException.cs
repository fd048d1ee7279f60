using System;
using NorbeVex.Library.Exceptions;


namespace NorbeVex.ServiceContracts.Configuration
{
	/// <summary>
	/// DuplicateRelationshipMetaDataException
	/// </summary>
    [Serializable]
    public class DuplicateRelationshipMetaDataException : BaseException
    {
		/// <summary>
		/// DuplicateRelationshipMetaDataException
		/// </summary>
        public DuplicateRelationshipMetaDataException()
        {
        }
		/// <summary>
		/// DuplicateRelationshipMetaDataException
		/// </summary>
		/// <param name="message"></param>
        public DuplicateRelationshipMetaDataException(string message) : base(message) { }
		/// <summary>
		/// DuplicateRelationshipMetaDataException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public DuplicateRelationshipMetaDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
