namespace NorbeVex.AuthServer.Core.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A titled value of a user or of a sign-in, with its data as named values (the claims of a
    /// sign-in, e.g. "sub", "tenantid").
    /// </summary>
    [Serializable]
    public class MetaDataAttribute
    {
        public MetaDataAttribute()
        {
            DataCollection = new Dictionary<string, object>();
        }

        public string Id { get; set; }

        public string UserId { get; set; }

        public string Title { get; set; }

        public string Value { get; set; }

        public object DetailData { get; set; }

        public Dictionary<string, object> DataCollection { get; set; }
    }
}
