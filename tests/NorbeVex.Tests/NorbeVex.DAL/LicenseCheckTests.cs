using System.ComponentModel;
using NorbeVex.SqlDAL.MasterData;
using Xunit;

namespace NorbeVex.Tests.DAL
{
    /// <summary>Every DAL checks the licence when it is made.</summary>
    public class LicenseCheckTests
    {
        [Fact]
        public void ADalIsRefusedWithoutAValidLicence()
        {
            Assert.Throws<LicenseException>(() => new AddressDAL());
        }
    }
}
