/*
 * Numeric codes for kinds of service, with zero meaning none.
 */
namespace NorbeVex.Library.Helpers
{
    public enum ServiceType
    {
        None = 0,
        WCF=1,
        REST=2,
    }
}
