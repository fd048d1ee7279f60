/*
 * One page of email audit results from SearchEmailAudits, returned with a total count and the
 * search condition that was used.
 */
using System.Collections.Generic;

namespace NorbeVex.RestApiSDK
{
    public class EmailAuditSearchResultDTO
    {
        public IEnumerable<EmailAuditDTO> result { get; set; }
        public int total_count { get; set; }
        public EmailAuditSearchConditionDTO search_condition { get; set; }
    }
}
