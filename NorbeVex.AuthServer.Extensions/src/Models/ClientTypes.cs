/*
 * Names five client kinds; Web is 0, so it is the default.
 */
namespace NorbeVex.AuthServer.Extensions.Models
{
    public enum ClientTypes
    {
        Web,
        Native,
        UserAgentBasedApp,
        SinglePageApplication,
        Confidential
    }
}
