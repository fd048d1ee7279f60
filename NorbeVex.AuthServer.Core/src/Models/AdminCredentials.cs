/*
 * Client credentials extended with a tenant id and a user name. The debugger display shows the
 * tenant, the secret and the user name.
 */
using NorbeVex.AuthServer.Core.Models.Clients;
using System;
using System.Diagnostics;

namespace NorbeVex.AuthServer.Core.Models
{
    [Serializable()]
    [DebuggerDisplay("TenantId: {TenantId},Secret: {Secret}, UserName: {UserName}")]
    [DebuggerStepThrough()]
    public class AdminCredentials : ClientCredentials
    {
        public string TenantId { get; set; }

        public string UserName { get; set; }
    }
}
