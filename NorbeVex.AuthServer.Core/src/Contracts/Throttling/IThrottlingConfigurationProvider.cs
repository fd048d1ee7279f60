/*
 * Declares retrieval of the ThrottleConfiguration list that drives throttling.
 */
using NorbeVex.AuthServer.Core.Models;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.Contracts.Throttling
{
    public interface IThrottlingConfigurationProvider
    {
        List<ThrottleConfiguration> GetThrottlingConfiguration();
    }
}
