/*
 * Holds the user id and event window id for a data-contract payload; Clone returns a new instance
 * with both strings, so fields reassigned on the copy leave the source unchanged.
 */
using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
    using System.Xml.Serialization;

    [DataContract]
    public class FetchContext
    {
        [DataMember]
        public string UserId;
        [DataMember]
        public string EventWindowId;

        public FetchContext Clone()
        {
            return new FetchContext { EventWindowId = EventWindowId, UserId = UserId };
        }
    }
}
