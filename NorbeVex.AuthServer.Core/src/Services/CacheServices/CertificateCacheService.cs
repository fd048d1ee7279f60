/*
 * Holds one process-wide X509 certificate in a static field, which the Store property reads and
 * replaces with no checks; it is null until first set.
 */
using System.Security.Cryptography.X509Certificates;

namespace NorbeVex.AuthServer.Core.Services.CacheServices
{
    public static class CertificateCacheService
    {
        static X509Certificate2 _store;

        /// <summary>
        /// Certificate store
        /// </summary>
        public static X509Certificate2 Store
        {
            get
            {
                return _store;
            }
            set
            {
                _store = value;
            }
        }
    }
}
