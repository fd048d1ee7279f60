namespace NorbeVex.View
{
    /// <summary>
    /// Constants used inside the view logic.
    /// </summary>
    public class ViewConstants
    {
        /// <summary>
        /// Key for session to use as new extended fields
        /// </summary>
        public const string ExtendedFieldPropertyName = "ExtendedRow";

        /// <summary>
        /// Key for dataview identifier
        /// </summary>
        public const string DataViewIdKey = "DataViewId";

        /// <summary>
        /// Modal prefix key
        /// </summary>
        public const string ModalPrefixKey = "ModalPrefix";

        /// <summary>
        /// Validate summary message
        /// </summary>
        public const string ValidateSummaryMessage = "ValidateSummaryMessage";

        /// <summary>
        /// Tenant id
        /// </summary>
        public const string OperationalTenantId = "OperationalTenantId";

        /// <summary>
        /// Delimiter
        /// </summary>
        public const string Delimiter = "__";
    }
}
