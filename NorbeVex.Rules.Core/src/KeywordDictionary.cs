/*
 * Maps rule keywords to their stored forms: storage replaces "<", ">", "and" and "or" with "&lt;",
 * "&gt;", "&&" and "||", and loading reverses it, so "a<b and c" is stored as "a&lt;b && c".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Core
{
    public class KeywordDictionary:Dictionary<string,string>
    {
        public KeywordDictionary()
        {
            Add("<", "&lt;");
            Add(">", "&gt;");
            Add("and", "&&");
            Add("or", "||");
        }

        public string ReplaceKeywordsForStorage(string s)
        {
            string newString = s.ToString();
            foreach (string key in Keys)
            {
                // Replacement is by plain, case-sensitive substring, so a key inside a longer word
                // is replaced too.
                newString = newString.Replace(key, this[key]);
            }
            return newString;
        }

        public  string ReplaceKeywordsWhileLoad(string s)
        {
            string newString = s.ToString();
            foreach (string key in Keys)
            {
                if (newString.Contains(this[key]))
                {
                    newString = newString.Replace(this[key], key);
                }
            }
            return newString;
        }
    }
}
