/*
 * Maps rule-text keywords and angle brackets to storage forms and back. ReplaceKeywordsForStorage
 * rewrites each key to its value, so "a < b and c" becomes "a &lt; b && c", and
 * ReplaceKeywordsWhileLoad rewrites each value back to its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Core
{
    public class KeywordDictionary : Dictionary<string, string>
    {
        public KeywordDictionary()
            : base()
        {
            this.Add("<", "&lt;");
            this.Add(">", "&gt;");
            this.Add("and", "&&");
            this.Add("or", "||");
        }

        public string ReplaceKeywordsForStorage(string s)
        {
            var retString = s;
            // This is plain substring replacement in the dictionary's enumeration order, so a key
            // is replaced wherever its characters appear.
            foreach (var k in Keys)
                retString = retString.Replace(k, this[k]);
            return retString;
        }

        public string ReplaceKeywordsWhileLoad(string s)
        {
            var retString = s;
            foreach (var k in Keys)
            {
                if (retString.Contains(this[k]))
                    retString = retString.Replace(this[k], k);
            }
            return retString;
        }
    }
}
