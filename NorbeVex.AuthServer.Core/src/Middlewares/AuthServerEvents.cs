/*
 * Lists the events the server distinguishes, with None as the zero default.
 */
namespace NorbeVex.AuthServer.Core.Middlewares
{
    public enum AuthServerEvents
    {
        None,
        Login,
        Logout
    }
}
