/*
 * Keeps lookup entries in insertion order and finds them by Id with a linear scan that stops at
 * the first match, so with duplicate Ids only the first entry is seen. The string indexer returns
 * an entry's Code, while GetName and GetExtraData return the other fields; each yields an empty
 * string when no Id matches. The Add overloads build entries from strings or append another list's
 * entries. The log members print each entry's name, code and id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Utils
{
    public class LookupList : List<LookupEntry>, ILoggable
    {
        public Checksum Checksum = new Checksum();
        /// <summary>
        /// The placeholder has Name set to a single space and an empty Id, so its IsEmpty returns
        /// true.
        /// </summary>
        public void AddEmptyEntry()
        {
            var Item = new LookupEntry();
            Item.Name = " ";
            this.Add(Item);
        }
        public override string ToString()
        {
            return ToNameString();
        }

        /// <summary>
        /// Builds one bracketed group per entry, passed to StringSet with ", " as the separator;
        /// ExtraData is left out.
        /// </summary>
        string ToDetailString()
        {
            var str = new StringSet(", ");

            foreach (var info in this)
            {
                str.Add("[name:" + info.Name + ", code:" + info.Code + ", id:" + info.Id + "]");
            }

            return str.ToString();
        }

        public string ToNameString()
        {
            var str = new StringSet(", ");

            foreach (var info in this)
            {
                str.Add(info.Name);
            }

            return str.ToString();
        }

        /// <summary>
        /// Removes the Lookup entry by ID
        /// </summary>
        /// <param name="ID">ID to be searched and removed</param>
        public void RemoveByID(string ID)
        {
            // Returns right after the first removal, because continuing the foreach over a changed
            // list would throw InvalidOperationException; later entries with the same Id remain.
            foreach (LookupEntry info in this)
            {
                if (info.Id.IsEqualTo(ID))
                {
                    this.Remove(info);
                    return;
                }
            }
        }

        /// <summary>
        /// To Create a LookupList out of another lookup
        /// </summary>
        /// <param name="lst"></param>
        public void Add(LookupList lst)
        {
            // Appends the same entry objects, not copies, so edits made through either list show
            // in both.
            foreach (var item in lst)
            {
                base.Add(item);
            }
        }

        public virtual void Add(string key, string value)
        {
            var info = new LookupEntry(key, value);
            // Resolves to List.Add(LookupEntry).
            this.Add(info);
        }

        public virtual void Add(string key, string value, string code)
        {
            var info = new LookupEntry(key, value);
            info.Code = code;
            this.Add(info);
        }

        public virtual void Add(string key, string value, string code, string extraData)
        {
            var info = new LookupEntry(key, value);
            info.Code = code;
            info.ExtraData = extraData;
            this.Add(info);
        }

        /// <summary>
        /// Check whether the LookupList contain the specific key
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <returns>true if the key exist, else false</returns>
        public bool ContainsKey(string key)
        {
            foreach (var info in this)
            {
                if (info.Id.IsEqualTo(key))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns Code, not Name: after Add("7", "Red", "R"), this["7"] is "R" and GetName("7") is
        /// "Red".
        /// </summary>
        public string this[string Id]
        {
            get
            {
                foreach (LookupEntry info in this)
                {
                    if (info.Id.IsEqualTo(Id))
                    {
                        return info.Code;
                    }
                }
                return string.Empty;
            }
        }

        public string GetName(string Id)
        {
            foreach (LookupEntry info in this)
            {
                if (info.Id.IsEqualTo(Id))
                {
                    return info.Name;
                }
            }
            return string.Empty;
        }

        public string GetExtraData(string Id)
        {
            foreach (LookupEntry info in this)
            {
                if (info.Id.IsEqualTo(Id))
                {
                    // A matched entry without ExtraData gives null here, while no match gives an
                    // empty string.
                    return info.ExtraData;
                }
            }
            return string.Empty;
        }

        public LookupEntry Get(Func<LookupEntry, bool> filter)
        {
            // Returns the first entry the filter accepts, in list order, or null when none does.
            return this.Where(x => filter(x)).FirstOrDefault();
        }

        public string ToHtmlLogString()
        {
            return ToDetailString();
        }

        public string ToLogString()
        {
            return ToDetailString();
        }
    }
}
