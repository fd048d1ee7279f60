/*
 * Holds the SQL text of a built query split by clause, with separate select and filter text for
 * paging, and carries no serialization attributes.
 */
namespace NorbeVex.QueryBuilderLibrary.Model
{
    public class FormedQuery
    {
        public string SelectClauseQuery { get; set; }
        public string JoinClauseQuery { get; set; }
        public string FilterClauseQuery { get; set; }
        public string GroupClauseQuery { get; set; }
        public string OrderByClauseQuery { get; set; }
        public string PaginationSelectClauseQuery { get; set; }
        public string PaginationFilterClauseQuery { get; set; }
    }    
}
