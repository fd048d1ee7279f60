/*
 * Holds a variable whose values are looked up by string key, with closed int, decimal and string
 * forms; Values stores the data, and Keys holds the lookup entries that are also exposed through
 * IDictionaryVariable.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class IntDictionaryVariable : DictionaryVariable<int> { }
    public class DecimalDictionaryVariable : DictionaryVariable<decimal> { }
    public class StringDictionaryVariable : DictionaryVariable<string> { }

    public class DictionaryVariable<T> : RuleVariableBase, IDictionaryVariable
    {
        public DataDictionary<T> Values;

        public LookupList Keys;

        public T this[string key]
        {
            get
            {
                // Any exception from the lookup, including one from a null Values, yields
                // default(T): 0 for int and decimal, null for string.
                try
                {
                    return Values[key];
                }
                catch
                {
                    return default(T);
                }
            }
        }

        public void ClearValues()
        {
            Values.Clear();
        }

        public void ClearKeys()
        {
            Keys.Clear();
        }

        #region IDictionaryVariable Members

        LookupList IDictionaryVariable.Keys
        {
            get
            {
                return Keys;
            }
        }

        #endregion
    }
}
