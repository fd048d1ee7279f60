/*
 * Serializable set of plain string properties grouping a company code with the postback URL,
 * state, client id, message and query parameters that go with it.
 */
using System;

namespace NorbeVex.AuthServer.Core.Models.Authentication
{
    [Serializable]
    public class CompanyCodeResultModel
    {
        public string PostbackUrl { get; set; }
        public string State { get; set; }
        public string ClientId { get; set; }
        public string CompanyCode { get; set; }
        public string Message { get; set; }
        public string QueryParameters { get; set; }
    }
}
