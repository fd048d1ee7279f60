/*
 * Client id and secret parsed from an Authorization header, with flags for presence and
 * malformation and the scheme name.
 */
namespace NorbeVex.AuthServer.Core.Models.Clients
{
    using System;

    [Serializable()]
    public class ClientCredentials
    {
        public string ClientId { get; set; }
        public string Secret { get; set; }
        public bool IsMalformed { get; set; }
        public bool IsPresent { get; set; }
        public string Type { get; set; }
    }
}
