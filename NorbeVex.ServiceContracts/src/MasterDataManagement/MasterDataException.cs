using System;
using NorbeVex.Library.Exceptions;


namespace NorbeVex.ServiceContracts.MasterDataManagement
{
	/// <summary>
	/// Summary description for MasterDataException
	/// </summary>
    [Serializable]
    public class MasterDataException : BaseException
    {
		///<summary>
		///MasterDataException
		///</summary>
		public MasterDataException() { }
		///<summary>
		///MasterDataException
		///</summary>
        public MasterDataException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
