/*
 * Declares an empty Protector class with no state or behaviour.
 */
using Microsoft.Owin.Security.DataProtection;

namespace NorbeVex.AuthServer.Core
{
    public class Protector
    {
    }
}
