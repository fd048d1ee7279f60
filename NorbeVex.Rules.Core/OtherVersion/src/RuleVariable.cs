/*
 * Rule variables that carry a name, a source and a dynamic-update flag. RuleVariableBase stores
 * the name in the Name field and exposes it through VariableName and the explicit
 * IRuleVariable.Name, so all three read and write the same value, which is also the variable's
 * ToString and ToRuleString text. DictionaryVariable<T> holds keyed values with a forgiving
 * indexer and a LookupList of keys. Variable holds a single IRuleValue together with its
 * VariableType.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public abstract class RuleVariableBase : IRuleVariable, IFact
    {
        public string Name;
        public bool RequiresDynamicUpdation;
        public string Source;

        #region IRuleVariable Members

        string IRuleVariable.Name
        {
            get { return VariableName; }
            set { VariableName = value; }
        }

        string IRuleVariable.Source
        {
            get { return Source; }
            set { Source = value; }
        }

        bool IRuleVariable.RequiresDynamicUpdation
        {
            get { return RequiresDynamicUpdation; }
            set { RequiresDynamicUpdation = value; }
        }

        public string VariableName
        {
            get { return Name; }
            set { Name = value; }
        }

        public string ToRuleString()
        {
            return ToString();
        }

        #endregion

        #region Basic Opearations Overriden

        public override string ToString()
        {
            return VariableName;
        }
        #endregion
    }

    public class DictionaryVariable<T> : RuleVariableBase, IDictionaryVariable
    {
        public DataDictionary<T> Values;
        public LookupList Keys;

        #region Indexer

        public T this[string key]
        {
            get
            {
                try
                {
                    // Any exception thrown here, including one from a null Values, yields
                    // default(T): false for bool, 0 for int and decimal, and null for string.
                    return Values[key];
                }
                catch
                {
                    return default(T);
                }
            }
        }

        #endregion

        #region IDictionaryVariable

        /// <summary>
        /// Values and Keys are never created by this class, so they must be assigned before
        /// ClearValues or ClearKeys is called.
        /// </summary>
        public void ClearValues()
        {
            Values.Clear();
        }

        public void ClearKeys()
        {
            Keys.Clear();
        }

        LookupList IDictionaryVariable.Keys
        {
            get { return Keys; }
        }

        #endregion
    }

    public class BoolDictionaryVariable : DictionaryVariable<bool>
    {
        public void Add(string key)
        {
            // Each added key is stored with the value true, so the indexer returns true for it.
            this.Values.Add(key, true);
        }
    }

    public class IntDictionaryVariable : DictionaryVariable<int>
    {
    }

    public class DecimalDictionaryVariable : DictionaryVariable<decimal>
    {
    }

    public class StringDictionaryVariable : DictionaryVariable<string>
    {
    }

    public class Variable : RuleVariableBase
    {
        public IRuleValue Value;
        public VariableType Type;

        public virtual bool FromString(string str)
        {
            // A plain Variable cannot be filled from text; this returns false for every input.
            return false;
        }
    }

    public class ExpressionVariable : Variable
    {
        public ExpressionList Keys;
    }

    public class LookupVariable : Variable
    {
        public LookupList Keys;
    }
}
