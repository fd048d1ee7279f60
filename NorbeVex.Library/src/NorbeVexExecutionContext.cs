using System.Collections.Generic;

namespace NorbeVex.Library
{
    /// <summary>
    /// The context a call runs in: the URL of the request that started it and named
    /// values such as the signed-in user's claims. A value added under a name already present
    /// replaces it.
    /// </summary>
    public class NorbeVexExecutionContext
    {
        public NorbeVexExecutionContext()
        {
            Values = new Dictionary<string, object>();
        }

        public string RequestUrl { get; set; }

        public Dictionary<string, object> Values { get; private set; }

        public void Add(string name, object value)
        {
            Values[name] = value;
        }
    }
}
