/*
 * Records keys as flags: each added key maps to true in Values.
 */
namespace NorbeVex.Rules.Core
{
    public class BoolDictionaryVariable : DictionaryVariable<bool>, IRuleVariable
    {
        public void Add(string key)
        {
            this.Values.Add(key, true);
        }
    }
}
