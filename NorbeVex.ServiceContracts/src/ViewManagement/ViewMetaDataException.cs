/*
 * Defines a serializable BaseException subclass for view metadata errors, built from a message
 * alone or from a message and its cause.
 */
using System;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.ViewManagement
{
    [Serializable]
    public class ViewMetaDataException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/

        public ViewMetaDataException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        public ViewMetaDataException(string message)
            : base(message)
        {

        }
    }
}
