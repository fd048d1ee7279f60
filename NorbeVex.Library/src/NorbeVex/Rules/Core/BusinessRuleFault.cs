/*
 * Builds a data-contract fault that carries a message and per-key error lists copied from a
 * non-generic dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
    [DataContract]
    public class BusinessRuleFault
    {
        public BusinessRuleFault(string message, IDictionary errorCollection)
        {
            this.Message = message;
            this.Errors = new Dictionary<string, List<string>>();
            // A null or empty collection leaves Errors as an empty dictionary, never null.
            if (errorCollection != null && errorCollection.Count > 0)
            {
                foreach (DictionaryEntry d in errorCollection)
                {
                    // Each key is stored as its ToString() text, and a value that is not a
                    // List<string> is stored as null.
                    Errors.Add(d.Key.ToString(), d.Value as List<string>);
                }
            }
        }
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public Dictionary<string, List<string>> Errors { get; set; }
    }
}
