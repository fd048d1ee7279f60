/*
 * Defines a serializable BaseException subclass for master data errors. A class of the same name
 * exists in MasterDataManagement, so the namespace decides which one a catch matches.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.MasterData
{
    [Serializable]
    public class MasterDataException : BaseException
    {
        /***To create the constructor as defining the exception message.***/

        public MasterDataException() { }
        
        public MasterDataException(string message)
            : base(message) { }

        public MasterDataException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
