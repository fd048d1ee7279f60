using System;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// A dynamic variable of a query, table source or chart as the screens post it: its name with the
    /// value the user entered (or its type, when the screen lists the variables to fill).
    /// </summary>
    [Serializable]
    public class DynamicVariable
    {
        public string VariableId { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }
    }
}
