using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.MasterDataManagement
{
	/// <summary>
	/// Summary description for MasterDataReferenceException
	/// </summary>
    [Serializable]
    public class MasterDataReferenceException : BaseException
    {
		///<summary>
		///MasterDataReferenceException
		///</summary>
		public MasterDataReferenceException() { }
		///<summary>
		///MasterDataReferenceException
		///</summary>
        public MasterDataReferenceException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
