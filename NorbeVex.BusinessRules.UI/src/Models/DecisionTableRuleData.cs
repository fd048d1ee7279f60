using System.Collections.Generic;

namespace NorbeVex.BusinessRules.UI.Models
{
    /// <summary>
    /// The decision table as the designer edits it: its column definitions and its rows.
    /// </summary>
    public class DecisionTableRuleData
    {
        public DecisionTableRuleData()
        {
            Columns = new List<DTColumnDetails>();
            Rows = new List<DTRowData>();
        }

        public List<DTColumnDetails> Columns { get; set; }

        public List<DTRowData> Rows { get; set; }
    }
}
