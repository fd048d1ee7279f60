/*
 * Fixes DataDictionary's type argument to object as a non-generic shorthand.
 */
namespace NorbeVex.Rules.Utils
{
    public class DataDictionary : DataDictionary<object>
    {
        public DataDictionary() : base() { }
    }
}
