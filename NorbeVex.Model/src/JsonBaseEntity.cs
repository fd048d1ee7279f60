#region Namespace

using Newtonsoft.Json.Linq;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Represents entity model for JsonBaseEntity 
    /// </summary>
    public class JsonBaseEntity : BaseEntity
    {
        /// <summary>
        /// Stores JsonEntity
        /// </summary>
        public JObject JsonEntity { get; set; }
    }
}
