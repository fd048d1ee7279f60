/*
 * Names two subject identifier kinds; Global is 0, the default value.
 */
namespace NorbeVex.AuthServer.Extensions.Models
{
    public enum SubjectTypes
    {
        Global,
        PPID
    }
}
