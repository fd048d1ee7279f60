// Stand-in for SQL Server Management Objects' Microsoft.SqlServer.Management.Sdk.Sfc.Urn: the path naming a server
// object, e.g. Server[@Name='s']/Database[@Name='d']/Table[@Name='t' and @Schema='dbo'].
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Sdk.Sfc
{
    public class Urn
    {
        public Urn(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }

        /// <summary>The type of the last step, e.g. Table.</summary>
        public string Type
        {
            get { return Regex.Match(this.Value, @"(\w+)\[[^\[\]]*\]$").Groups[1].Value; }
        }

        /// <summary>An attribute of the step of the given type (the last step when none is named).</summary>
        public string GetAttribute(string attributeName, string type = null)
        {
            string step = Regex.Match(this.Value, "(?:^|/)" + (type ?? this.Type) + @"\[([^\[\]]*)\]").Groups[1].Value;
            Match m = Regex.Match(step, "@" + attributeName + @"='((?:[^']|'')*)'");
            return m.Success ? m.Groups[1].Value.Replace("''", "'") : null;
        }

        public override string ToString()
        {
            return this.Value;
        }

        internal static string Step(string type, string name, string schema = null)
        {
            return type + "[@Name='" + name.Replace("'", "''") + "'" + (schema == null ? string.Empty : " and @Schema='" + schema.Replace("'", "''") + "'") + "]";
        }
    }
}
