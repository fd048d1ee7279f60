// Stand-in for Microsoft.Owin.Security.DataProtection: protectors that encrypt and sign data for
// one purpose; the DPAPI one hands the work on to System.Security's ProtectedData.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }

    public class DpapiDataProtectionProvider : IDataProtectionProvider
    {
        private readonly string _appName;

        public DpapiDataProtectionProvider() : this("Owin")
        {
        }

        public DpapiDataProtectionProvider(string appName)
        {
            _appName = appName;
        }

        public IDataProtector Create(params string[] purposes)
        {
            return new DpapiDataProtector(_appName + "." + string.Join(".", purposes ?? new string[0]));
        }

        private class DpapiDataProtector : IDataProtector
        {
            private readonly byte[] _entropy;

            public DpapiDataProtector(string purpose)
            {
                // Entropy is the raw purpose text here; Katana uses System.Security's
                // DpapiDataProtector, so their outputs do not interchange.
                _entropy = Encoding.UTF8.GetBytes(purpose);
            }

            public byte[] Protect(byte[] userData)
            {
                return ProtectedData.Protect(userData, _entropy, DataProtectionScope.CurrentUser);
            }

            public byte[] Unprotect(byte[] protectedData)
            {
                return ProtectedData.Unprotect(protectedData, _entropy, DataProtectionScope.CurrentUser);
            }
        }
    }
}
