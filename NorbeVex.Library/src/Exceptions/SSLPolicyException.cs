using System;
using System.Runtime.Serialization;

namespace NorbeVex.Library.Exceptions
{
    /// <summary>
    /// Raised when a server's certificate fails the secured connection's policy (name mismatch,
    /// chain errors or no certificate).
    /// </summary>
    [Serializable]
    public class SSLPolicyException : BaseException
    {
        public SSLPolicyException(string message)
            : base(message)
        {
        }

        protected SSLPolicyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
