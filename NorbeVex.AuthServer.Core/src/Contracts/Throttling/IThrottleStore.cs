/*
 * Declares keyed long counters. Increment adds an amount, Get reads the total, and
 * ReInitializeStore reports success as a bool.
 */
using NorbeVex.AuthServer.Core.Models;




namespace NorbeVex.AuthServer.Core.Contracts.Throttling
{
    public interface IThrottleStore
    {
        void Increment(string key, long amount);
        long Get(string key);
        bool ReInitializeStore();
    }
}
