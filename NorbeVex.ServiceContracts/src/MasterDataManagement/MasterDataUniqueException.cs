/*
 * Defines a serializable exception, derived from BaseException, whose only added state is a
 * caller-supplied list of column names.
 */
namespace NorbeVex.ServiceContracts.MasterDataManagement
{
    #region Namespaces

    using System.Collections.Generic;

    using NorbeVex.Model.MasterDataManagement;
    using NorbeVex.Library.Exceptions;

    #endregion

    [System.Serializable]
    public class MasterDataUniqueException : BaseException
    {
        public List<string> ColumnNames { get; set; }

        public MasterDataUniqueException(List<string> columnNames)
        {
            // The list is stored by reference, not copied, and null is accepted unchanged.
            this.ColumnNames = columnNames;
        }
    }
}
