#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ProductAnalytics
{
    /// <summary>
    /// Represents one analysed request of a user.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductAnalytics : BaseEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the tenant name.
        /// </summary>
        [DataMember]
        public string TenantName { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the session id.
        /// </summary>
        [DataMember]
        public string SessionId { get; set; }

        /// <summary>
        /// Gets or sets the controller name.
        /// </summary>
        [DataMember]
        public string ControllerName { get; set; }

        /// <summary>
        /// Gets or sets the action name.
        /// </summary>
        [DataMember]
        public string ActionName { get; set; }

        /// <summary>
        /// Gets or sets the current url.
        /// </summary>
        [DataMember]
        public string CurrentUrl { get; set; }

        /// <summary>
        /// Gets or sets the request method.
        /// </summary>
        [DataMember]
        public string RequestMethod { get; set; }

        /// <summary>
        /// Gets or sets the request mode.
        /// </summary>
        [DataMember]
        public string RequestMode { get; set; }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        [DataMember]
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the machine name.
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// Gets or sets the browser details.
        /// </summary>
        [DataMember]
        public string BrowserDetails { get; set; }

        /// <summary>
        /// Gets or sets the exception details.
        /// </summary>
        [DataMember]
        public string ExceptionDetails { get; set; }

        /// <summary>
        /// Gets or sets the response status code.
        /// </summary>
        [DataMember]
        public int ResponseStatusCode { get; set; }

        /// <summary>
        /// Gets or sets the response description.
        /// </summary>
        [DataMember]
        public string ResponseDescription { get; set; }

        /// <summary>
        /// Gets or sets the response length.
        /// </summary>
        [DataMember]
        public long ResponseLength { get; set; }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        [DataMember]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }
    }
}
