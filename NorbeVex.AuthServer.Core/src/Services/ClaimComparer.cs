/*
 * Lets claim collections treat two Claim objects as the same when their Type and Value strings
 * match, whatever their issuer or other properties; null equals only null.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// Compares claims by their type and value.
    /// </summary>
    public class ClaimComparer : IEqualityComparer<Claim>
    {
        public bool Equals(Claim x, Claim y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if ((x == null && y != null) || (x != null && y == null))
            {
                return false;
            }

            return x.Type == y.Type && x.Value == y.Value;
        }

        public int GetHashCode(Claim claim)
        {
            if (ReferenceEquals(claim, null))
            {
                return 0;
            }

            int typeHash = claim.Type == null ? 0 : claim.Type.GetHashCode();
            int valueHash = claim.Value == null ? 0 : claim.Value.GetHashCode();

            // Equal claims have equal Type and Value, so XOR of the two string hashes gives them
            // equal hash codes; a null claim hashes to 0.
            return typeHash ^ valueHash;
        }
    }
}
