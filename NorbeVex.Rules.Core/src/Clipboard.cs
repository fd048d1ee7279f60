#region

using NorbeVex.Rules.Utils;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// This class represents a Clip board in the working Memory, used by the rule engine to store rule results, etc
    /// </summary>
    public class Clipboard
    {
        private DataDictionary Dict = new DataDictionary();
        /// <summary>
        /// Adds an object to the clipboard and returns a unique refererence key for the same.
        /// </summary>
        /// <param name="o"></param>
        public string Add(object o)
        {
            // Each Add gets a new key, so the same object added twice is stored under two keys.
            string newkey = IdGenerator.GenerateStringId();
            Dict[newkey] = o;
            return newkey;
        }

        public object this[string clipboardRefCode]
        {
            get
            {
                // An unknown key gives null rather than an exception.
                if (Dict.ContainsKey(clipboardRefCode))
                    return Dict[clipboardRefCode];
                else
                    return null;
            }
        }
    }
}
