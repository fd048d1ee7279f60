/*
 * Lists And and Or for joining search conditions. Serializable permits binary serialization.
 */
using System;
using NorbeVex.AuthServer.Core.Models.Enumerations;

namespace NorbeVex.AuthServer.Core.Models.Metadata
{
    [Serializable]
    public enum SearchConditionConjunctions
    {
        And,
        Or
    }
}
