/*
 * Models a multi-select lookup value: DisplayValues holds the offered entries and SelectedValues
 * holds the chosen ones, and both are exposed through IMultiSelectLookup. FromString rebuilds the
 * selection by matching entry names against a parsed string. ReplaceValue turns a rule template
 * into one bracketed copy per selected entry, joined by ||.
 */
using System;
using System.Linq;

namespace NorbeVex.Rules.Core
{
    using NorbeVex.Rules.Utils;

    public class MultiSelectLookupValue : RuleValueBase, IMultiSelectLookup
    {
        LookupList IMultiSelectLookup.DisplayValues
        {
            get
            {
                return this.DisplayValues;
            }
        }

        LookupList IMultiSelectLookup.SelectedValues
        {
            get
            {
                return this.SelectedValues;
            }
        }

        public LookupList DisplayValues = new LookupList();

        public LookupList SelectedValues = new LookupList();

        /// <summary>
        /// An empty selection renders as an empty string rather than null, unlike
        /// ReplaceValueUsingSeparator.
        /// </summary>
        public override string ToString()
        {
            if (this.SelectedValues.Count > 0)
            {
                return this.SelectedValues.ToString();
            }

            return "";
        }

        public string ReplaceValueUsingSeparator(string str, WorkingMemory wm,string separator)
        {
            // With nothing selected the result is null, not an empty string.
            if (SelectedValues.Count == 0)
            {
                return null;
            }

            StringSet includedValues = new StringSet(separator);
            foreach (LookupEntry le in this.SelectedValues)
            {
                includedValues.Add("(" + str.Replace("@va", "\"" + le.Id + "\"") + ")");
            }

            return includedValues.ToString();
        }

        public override string ReplaceValue(string str, WorkingMemory wm)
        {
            return ReplaceValueUsingSeparator(str, wm, " || ");
        }

        /// <summary>
        /// Invalid input returns false and leaves the selection unchanged. Otherwise the selection
        /// is cleared and refilled in DisplayValues order, matching on Name, not Id, and the method
        /// returns true even when nothing matched.
        /// </summary>
        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }

            this.SelectedValues.Clear();

            StringSet set = new StringSet();
            set.StringValue = str;

            foreach (LookupEntry le in this.DisplayValues)
            {
                if (set.Contains(le.Name))
                {
                    this.SelectedValues.Add(le);
                }
            }

            return true;
        }
    }
}
