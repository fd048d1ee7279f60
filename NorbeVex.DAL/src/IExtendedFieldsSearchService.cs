using NorbeVex.Model.DataManagement;
using System.Collections.Generic;

namespace NorbeVex.DAL
{
    /// <summary>
    /// Supports advance search on columns of extended fields entity
    /// </summary>
    public interface IExtendedFieldsSearchService
    {
        /// <summary>
        /// Retrieves records from extended fields entity based on given search criteria
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Criteria parameters</param>
        /// <returns>Returns list of extended fields matching criteria</returns>
        Dictionary<string, ExtendedEntityRow> SearchExtendedFields(ExtendedFieldsSearchCondition extendedFieldsSearchCondition);

        /// <summary>
        /// Generates sql query for retrieving reference ids of all the records from extended fields entity based on given search criteria
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Criteria parameters</param>
        /// <returns>Returns subquery</returns>
        string QueryForExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition);

        /// <summary>
        /// Retrieves reference ids of all the records from extended fields entity based on given search criteria
        /// </summary>
        /// <param name="extendedFieldsSearchCondition">Criteria parameters</param>
        /// <returns>Returns list of reference ids</returns>
        List<string> SearchExtendedFieldsReferenceIds(ExtendedFieldsSearchCondition extendedFieldsSearchCondition);
    }
}
