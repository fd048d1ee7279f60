using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using NorbeVex.Rules.Utils;
using NorbeVex.Library;
namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// This object is used to store temporary information(data) while a rule execution process takes place. The rule engine uses this to store and share information.
    /// This supports storage and retrieval of arbitrary objects(rule results, service results,etc..) and rules can use them(@Clipboard, etc)
    /// This also supports variable relations - Dynamic Update and Change Detection
    /// </summary>
    public class WorkingMemory : DataCache, IWorkingMemory
    {
        public WorkingMemory()
            : base()
        {
            // These entries are created in the constructor so the Clipboard and list getters can
            // cast without null checks.
            this["Clipboard"] = new Clipboard();
            AddDataListObject();
            AddStringListObject();
        }

        public LogSession Log { get; set; }

        public Clipboard Clipboard
        {
            get
            {
                return (Clipboard)this["Clipboard"];
            }
        }

        public void AddDataListObject()
        {
            // The DataList starts with one empty row.
            this["dlist"] = new DataList();
            (this["dlist"] as DataList).NewRow();
        }
        public DataList GetDataListObject()
        {
            return (DataList)this["dlist"];
        }

        public DataDictionary GetFirstRowInDataList()
        {
            var datalistobj = (DataList)this["dlist"];
            datalistobj.MoveFirst();
            // This returns null when the list has no rows to read.
            if (datalistobj.Read())
            {

                return datalistobj.CurrentRow;
            }
            return null;
        }

        //list of string objects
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

        /// <summary>
        /// This stores a DateHelper under "DateFns", the same as AddDateHelper.
        /// </summary>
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
        /// <summary>
        /// Creates an instance of the specified type and updates the same with values specified in the key/value pairs
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public object CreateObject(Type t)
        {
            return DynamicType.CreateInstance(t, this.Dict);
        }
        /// <summary>
        /// Creates a new type based on the key/value pairs. The name param is optional
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public Type CreateType(string typeName = "ruleobj")
        {
            return DynamicType.CreateType(typeName, this.Dict);
        }

        /// <summary>
        /// This method extracts/loads all attributes of a record as the working memory key/variable ids(used for input of services/handlers)
        /// </summary>
        /// <param name="obj"></param>
        public void UpdateFromObject(object obj)
        {
            if (obj == null)
                return;
            Type t = obj.GetType();
            if (t.IsFrameWorkType())
                return;
            // The keys are copied first because the loop assigns into the dictionary. Only keys
            // already present are filled from properties with matching names.
            foreach (string key in new List<string>(this.Dict.Keys))
            {
                PropertyInfo prop = t.GetProperty(key);
                if (prop != null)
                {
                    // Properties marked Expand with non-framework types are walked recursively,
                    // and their values fill the same keys.
                    if (!prop.PropertyType.IsFrameWorkType() && Attribute.IsDefined(prop, typeof(ExpandAttribute)))
                    {
                        this.UpdateFromObject(prop.GetValue(obj, null));
                    }
                    else if (!Attribute.IsDefined(prop, typeof(IgnoreAttribute)))
                    {
                        this[key] = prop.GetValue(obj, null);
                    }

                }
            }
        }
        public void UpdateObject(object obj)
        {
            if (obj == null)
                return;
            Type t = obj.GetType();
            if (t.IsFrameWorkType())
                return;
            foreach (KeyValuePair<string, object> kvp in Dict)
            {
                PropertyInfo prop = t.GetProperty(kvp.Key);
                if (prop != null)
                {
                    if (!prop.PropertyType.IsFrameWorkType() &&
                        Attribute.IsDefined(prop, typeof(ExpandAttribute)))
                    {
                        this.UpdateObject(prop.GetValue(obj, null));
                    }
                    else if (!Attribute.IsDefined(prop, typeof(IgnoreAttribute)))
                    {
                        // Enum properties are parsed from the stored value's text,
                        // case-insensitively. A null value or an unknown name throws.
                        if (prop.PropertyType.IsEnum)
                            prop.SetValue(obj, Enum.Parse(prop.PropertyType, kvp.Value.ToString(), true), null);
                        else
                            prop.SetValue(obj, kvp.Value, null);
                    }

                }
            }
        }
    }
}
