/*
 * Declares an empty class with no members or state.
 */
using System.Runtime.CompilerServices;

namespace NorbeVex.Rules.Utils
{
    public class MemoryDataStore
    {
    }
}
