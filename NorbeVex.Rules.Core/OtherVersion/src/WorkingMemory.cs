/*
 * Provides the runtime store that rule execution reads and writes. WorkingMemory is a DataCache
 * that is seeded at construction with a Clipboard, a DataList and a StringList under the fixed
 * keys "Clipboard", "dlist" and "slist". Its typed getters cast those entries back, so replacing
 * one with an object of another type makes the matching getter throw InvalidCastException.
 * Clipboard stores objects under generated string codes, and RuleIdentifier pairs a name with a
 * generated rule Id.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;

namespace NorbeVex.Rules.Core
{
    public class RuleIdentifier : IIdentifier<RuleIdentifier>
    {
        public string Name;
        public string Id;

        public RuleIdentifier()
        {
            Id = IdGenerator.GenerateNewRuleId();
        }

        /// <summary>
        /// Two identifiers match only when both Name and Id are equal under IsNotEqualTo.
        /// </summary>
        public bool IsIdentical(RuleIdentifier rid)
        {
            if (rid.Name.IsNotEqualTo(Name)) return false;
            if (rid.Id.IsNotEqualTo(Id)) return false;
            return true;
        }
    }

    public class NamedRuleList : List<INamedRule>
    {
    }

    public class Clipboard
    {
        private DataDictionary Dict = new DataDictionary();

        public string Add(object o)
        {
            string refcode = IdGenerator.GenerateStringId();
            Dict[refcode] = o;
            return refcode;
        }

        public object this[string clipboardRefCode]
        {
            get
            {
                // An unknown code returns null instead of throwing.
                if (Dict.ContainsKey(clipboardRefCode))
                {
                    return Dict[clipboardRefCode];
                }
                return null;
            }
        }
    }

    public class WorkingMemory : DataCache, IWorkingMemory
    {
        private LogSession _log;
        public LogSession Log
        {
            get { return _log; }
            set { _log = value; }
        }

        public WorkingMemory()
            : base()
        {
            this["Clipboard"] = new Clipboard();

            AddDataListObject();
            AddStringListObject();

        }

        public Clipboard Clipboard
        {
            get { return (Clipboard)this["Clipboard"]; }
        }

        public void AddDataListObject()
        {
            this["dlist"] = new DataList();
        }
        public DataList GetDataListObject()
        {
            return (DataList)this["dlist"];
        }
        public DataDictionary GetFirstRowInDataList()
        {
            // MoveFirst rewinds the shared data list's cursor, so calling this changes where later
            // reads of "dlist" start. An empty list returns null.
            var obj = ((DataList)this["dlist"]);
            var lst = new List<object>();
            obj.MoveFirst();
            if (obj.Read())
            {
                return obj.CurrentRow;
            }
            return null;
        }
        public void AddStringListObject()
        {
            this["slist"] = new StringList();
        }
        public StringList GetStringListObject()
        {
            return (StringList)this["slist"];
        }
        public void AddDateHelper()
        {
            this["DateFns"] = new DateHelper();
        }
        public void AddComparisonHelper()
        {
            this["DateFns"] = new DateHelper();
        }
        public override object this[string key]
        {
            get
            {
                return base[key];
            }
        }

        public object CreateObject(Type t)
        {
            // Both CreateObject and CreateType pass the cache's own Dict to DynamicType.
            return DynamicType.CreateInstance(t, Dict);
        }

        public Type CreateType(string typeName = "ruleobj")
        {
            return DynamicType.CreateType(typeName, Dict);
        }
    }
}
