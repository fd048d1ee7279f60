/*
 * Adds a LookupList of Keys to the data inherited from Variable.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class LookupVariable : Variable
    {
        public LookupList Keys;
    }
}
