/*
 * Data contracts for the rules service client: the context objects sent with calls, the fault
 * returned when an operation fails, and the completed-event arguments that carry replies. The Name
 * and Namespace on each DataContract decide how DataContractSerializer matches the XML to these
 * classes. Each operation's args class fixes the result type of the shared generic base, whose
 * Result reads the first reply value.
 */
namespace NorbeVex.BusinessRules.UI.RuleServiceReference
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Client side of the rules service's RuleContext (NorbeVex.Rules.Core): the ruleset a call
    /// is about, by tenant and code.
    /// </summary>
    [DataContract(Name = "RuleContext", Namespace = "http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Core")]
    public class RuleContext
    {
        /// <summary>
        /// DataMember has no explicit Name, so the property name is the wire name. Renaming a
        /// property breaks matching with the service.
        /// </summary>
        [DataMember]
        public string RulesetCode { get; set; }

        [DataMember]
        public string TenantId { get; set; }
    }

    /// <summary>
    /// Client side of the rules service's ScreenContext (NorbeVex.Rules.Core): the screen the
    /// variables list is asked for.
    /// </summary>
    [DataContract(Name = "ScreenContext", Namespace = "http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Core")]
    public class ScreenContext
    {
        [DataMember]
        public RuleContext RuleContext { get; set; }

        [DataMember]
        public string ScreenName { get; set; }

        [DataMember]
        public ScreenType ScreenType { get; set; }

        [DataMember]
        public bool IsAddMode { get; set; }

        [DataMember]
        public bool IsNamedRule { get; set; }

        [DataMember]
        public bool IsTransposedScreen { get; set; }
    }

    /// <summary>
    /// The fault the rules service (NorbeVex.Rules.Services) sends when an operation fails.
    /// </summary>
    [DataContract(Name = "ServiceFaultContract", Namespace = "http://schemas.datacontract.org/2004/07/NorbeVex.Rules.Services")]
    public class ServiceFaultContract
    {
        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public string ErrorDetail { get; set; }
    }

    /// <summary>
    /// The reply of an operation that returns a value; Result throws the operation's error.
    /// </summary>
    public class RuleServiceCompletedEventArgs<TResult> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Holds the reply values for one call. Result reads only index 0.
        /// </summary>
        private object[] results;

        public RuleServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public TResult Result
        {
            get
            {
                // This throws if the call was cancelled or ended with an error. A caller must
                // check Error or Cancelled before reading Result.
                base.RaiseExceptionIfNecessary();
                // The cast must fit the operation. GetRulesetCompletedEventArgs reads results[0]
                // as a string, and a value of another type makes this throw InvalidCastException.
                return (TResult)this.results[0];
            }
        }
    }

    /// <summary>
    /// This reply carries an int. The other three args classes below carry a bool or a string in
    /// the same way.
    /// </summary>
    public class CopyAllRulesFromParentCompletedEventArgs : RuleServiceCompletedEventArgs<int>
    {
        public CopyAllRulesFromParentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }
    }

    public class CopyRulesetFromParentCompletedEventArgs : RuleServiceCompletedEventArgs<bool>
    {
        public CopyRulesetFromParentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }
    }

    public class GetRulesetCompletedEventArgs : RuleServiceCompletedEventArgs<string>
    {
        public GetRulesetCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }
    }

    public class GetVariablesListCompletedEventArgs : RuleServiceCompletedEventArgs<string>
    {
        public GetVariablesListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }
    }
}
