/*
 * Describes a screen in serializable form: its name, type, mode flags and the RuleContext it uses.
 */
namespace NorbeVex.Rules.Core
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract]
    public class ScreenContext
    {
        [DataMember]
        public RuleContext RuleContext = new RuleContext();
        [DataMember]
        public string ScreenName;
        [DataMember]
        public ScreenType ScreenType;
        [DataMember]
        public bool IsAddMode;
        [DataMember]
        public bool IsNamedRule;
        [DataMember]
        public bool IsTransposedScreen;

        /// <summary>
        /// RuleContext is cloned rather than shared, which gives the copy a new FetchContext too;
        /// RuleContext must therefore be non-null.
        /// </summary>
        public ScreenContext Clone()
        {
            return new ScreenContext { ScreenName = ScreenName, ScreenType = ScreenType, IsAddMode = IsAddMode, IsNamedRule = IsNamedRule, IsTransposedScreen = IsTransposedScreen, RuleContext = RuleContext.Clone() };
        }
    }
}
