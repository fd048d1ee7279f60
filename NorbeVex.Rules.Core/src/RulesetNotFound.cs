/*
 * Exception for a ruleset that cannot be found, with the three usual constructors passing message
 * and inner exception to BaseException.
 */
using System;


using NorbeVex.Library.Exceptions;

namespace NorbeVex.Rules.Core
{
    [Serializable]
    public class RulesetNotFound : BaseException
    {
        public RulesetNotFound()
        { }
        public RulesetNotFound(string message) : base(message)
        { }
        public RulesetNotFound(string message, Exception ex) : base(message, ex)
        { }
    }
}
