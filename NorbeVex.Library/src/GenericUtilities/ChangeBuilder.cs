using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorbeVex.Library.Tracking;

namespace NorbeVex.GenericUtilities
{
    /// <summary>
    /// Works out what changed between the baseline and the current state of tracked changes: the
    /// current state (or, when deleted, the baseline) becomes the delta, and the change set names
    /// each changed part as the tracking serializer does: the type's full name for the whole
    /// object, ".Property" for a property and "~index" or "~key" for an item of a list or a
    /// dictionary. A changed part also marks the parts that hold it.
    /// </summary>
    public class ChangeBuilder
    {
        private readonly Changes changes;

        public ChangeBuilder(Changes changes)
        {
            this.changes = changes;
        }

        public void BuildChange()
        {
            object baseline = this.changes.Baseline;
            object current = this.changes.Current;
            var changeSet = new Dictionary<string, ChangeStatus>();
            this.changes.ChangeSet = changeSet;
            this.changes.ChangedDate = DateTime.Now;

            if (current == null)
            {
                this.changes.Delta = baseline;
                if (baseline != null)
                {
                    changeSet[baseline.GetType().FullName] = ChangeStatus.Deleted;
                }

                return;
            }

            this.changes.Delta = current;
            string root = current.GetType().FullName;
            if (baseline == null || baseline.GetType() != current.GetType())
            {
                changeSet[root] = ChangeStatus.Inserted;
                return;
            }

            if (Compare(root, baseline, current, changeSet))
            {
                changeSet[root] = ChangeStatus.Changed;
            }
        }

        /// <summary>
        /// Compares two values of one part and records the changed parts under it; tells whether
        /// anything changed.
        /// </summary>
        private static bool Compare(string name, object before, object after, Dictionary<string, ChangeStatus> changeSet)
        {
            if (before == null || after == null || IsSimple(after.GetType()) || before.GetType() != after.GetType())
            {
                return !Equals(before, after);
            }

            bool changed = false;
            IDictionary afterDictionary = after as IDictionary;
            if (afterDictionary != null)
            {
                IDictionary beforeDictionary = (IDictionary)before;
                foreach (object key in afterDictionary.Keys)
                {
                    changed |= CompareItem(name + "~" + key.ToString().Trim(), beforeDictionary.Contains(key), beforeDictionary.Contains(key) ? beforeDictionary[key] : null, afterDictionary[key], changeSet);
                }

                return changed || beforeDictionary.Keys.Cast<object>().Any(k => !afterDictionary.Contains(k));
            }

            IEnumerable afterItems = after as IEnumerable;
            if (afterItems != null)
            {
                List<object> beforeList = ((IEnumerable)before).Cast<object>().ToList();
                List<object> afterList = afterItems.Cast<object>().ToList();
                for (int i = 0; i < afterList.Count; i++)
                {
                    changed |= CompareItem(name + "~" + i, i < beforeList.Count, i < beforeList.Count ? beforeList[i] : null, afterList[i], changeSet);
                }

                return changed || beforeList.Count > afterList.Count;
            }

            foreach (PropertyInfo property in after.GetType().GetProperties())
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                string propertyName = name + "." + property.Name;
                if (Compare(propertyName, property.GetValue(before, null), property.GetValue(after, null), changeSet))
                {
                    changeSet[propertyName] = ChangeStatus.Changed;
                    changed = true;
                }
            }

            return changed;
        }

        private static bool CompareItem(string name, bool existed, object before, object after, Dictionary<string, ChangeStatus> changeSet)
        {
            if (!existed)
            {
                changeSet[name] = ChangeStatus.Inserted;
                return true;
            }

            if (Compare(name, before, after, changeSet))
            {
                changeSet[name] = ChangeStatus.Changed;
                return true;
            }

            return false;
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
        }
    }
}
