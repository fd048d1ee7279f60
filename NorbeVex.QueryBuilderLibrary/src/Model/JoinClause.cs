/*
 * Describes one join between two tables, each named with an alias.
 */
using System.Collections.Generic;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    public class JoinClause
    {
        public JoinType JoinType { get; set; }
        public string FromTableName { get; set; }
        public string FromTableNameAlias { get; set; }
        public string ToTableName { get; set; }
        public string ToTableNameAlias { get; set; }
        /// <summary>
        /// Dictionary keys are unique, so a key-side column can pair with at most one column.
        /// </summary>
        public Dictionary<string, string> JoinColumns { get; set; }
    }
}
