/*
 * An exception for a duplicate chart name, deriving from BaseException with the usual
 * constructors: none, a message, a message with an inner exception, and the serialization one.
 */
namespace NorbeVex.ChartBuilder.ServiceContracts
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ServiceContracts.AccessControlManagement;

    using Newtonsoft.Json.Linq;

    [Serializable]
    public class DuplicateChartNameException : NorbeVex.Library.Exceptions.BaseException
    {
        public DuplicateChartNameException()
            : base()
        {
        }

        public DuplicateChartNameException(string message)
            : base(message)
        {
        }

        public DuplicateChartNameException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, which the binary formatter calls for an
        /// exception marked Serializable.
        /// </summary>
        protected DuplicateChartNameException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
