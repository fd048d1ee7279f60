using System.Collections.Generic;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using NorbeVex.Library;

namespace NorbeVex.WcfLibrary
{
    /// <summary>
    /// Represents tenant specific message filter.
    /// </summary>
    public class TenantFilter : MessageFilter
    {
        /// <summary>
        /// Instantiates tenant filter
        /// </summary>
        public TenantFilter() {}

        /// <summary>
        /// Gets the tenant id
        /// </summary>
        public string TenantId { get; private set; }
        
        /// <summary>
        /// Gets the service name
        /// </summary>
        public string ServiceName { get; private set; }

        /// <summary>
        /// Instantiates tenant filter with matcher data
        /// </summary>
        /// <param name="matchData"></param>
        public TenantFilter(string matchData)
        {
            this.MatchData = matchData;
        }

        /// <summary>
        /// Gets the match data.
        /// </summary>
        public string MatchData { get; private set; }

        /// <summary>
        /// Overrides default implementation to create TenantMessageFilterTableDictionary
        /// </summary>
        /// <typeparam name="TFilterData"></typeparam>
        /// <returns></returns>
        protected override IMessageFilterTable<TFilterData> CreateFilterTable<TFilterData>()
        {
            // The cast succeeds only when TFilterData is IEnumerable<ServiceEndpoint>. Any other
            // type throws InvalidCastException.
            return (IMessageFilterTable<TFilterData>)new TenantMessageFilterTableDictionary<IEnumerable<System.ServiceModel.Description.ServiceEndpoint>>();
        }

        /// <summary>
        /// Determines whether the message matches the filter
        /// </summary>
        /// <param name="message">The message to evaluate.</param>
        /// <returns>
        /// true if the message matches the filter; otherwise, false.
        /// </returns>
        public override bool Match(Message message)
        {
            // The header must be named UserContext, in an XML namespace equal to the CLR namespace
            // of the UserContext type. Without it the message never matches.
            int headerIndex = message.Headers.FindHeader("UserContext", typeof(UserContext).Namespace);
            if (headerIndex < 0)
                return false;

            UserContext userContext = message.Headers.GetHeader<UserContext>(headerIndex);
            if (userContext == null || userContext.TenantID == null)
                return false;

            // Match stores TenantId and ServiceName on the filter instance itself, and the filter
            // table reads them right after calling Match. The values therefore belong to the last
            // message evaluated.
            this.TenantId = userContext.TenantID.ToUpperInvariant();

            string action = message.Headers.Action;
            int slashIndex = action == null ? -1 : action.LastIndexOf("/", System.StringComparison.OrdinalIgnoreCase);
            if (slashIndex < 0)
                return false;

            // ServiceName is the action up to its last slash: "ns/IOrder/Submit" gives
            // "ns/IOrder". An action with no slash does not match.
            this.ServiceName = action.Substring(0, slashIndex);


            // An empty tenant id passes the null check above but still fails here.
            if (!string.IsNullOrEmpty(this.TenantId))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the message matches the filter
        /// </summary>
        /// <param name="buffer">The message to evaluate.</param>
        /// <returns>
        /// true if the message matches the filter; otherwise, false.
        /// </returns>
        public override bool Match(MessageBuffer buffer)
        {
            return this.Match(buffer.CreateMessage());
        }
    }
}
