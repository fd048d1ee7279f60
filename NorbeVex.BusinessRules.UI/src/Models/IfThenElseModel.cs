namespace NorbeVex.BusinessRules.UI.Models
{
    /// <summary>
    /// One row of the if-then-else grid: a condition-action rule's text, found again by its
    /// ReferenceCode.
    /// </summary>
    public class IfThenElseModel
    {
        public string ReferenceCode { get; set; }

        public string Condition { get; set; }

        public string RuleStringCondition { get; set; }

        public string ThenAction { get; set; }

        public string RuleStringThenAction { get; set; }

        public string ElseAction { get; set; }

        public string RuleStringElseAction { get; set; }
    }
}
