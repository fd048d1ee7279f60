namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Prefixes that, put before an entity identifier, name the privileges of the entity
    /// (View_Project, Add_Project, ...).
    /// </summary>
    public static class EntityPrivilegePrefix
    {
        /// <summary>
        /// Prefix of the view privilege.
        /// </summary>
        public const string ViewPrefix = "View_";

        /// <summary>
        /// Prefix of the add privilege.
        /// </summary>
        public const string AddPrefix = "Add_";

        /// <summary>
        /// Prefix of the edit privilege.
        /// </summary>
        public const string EditPrefix = "Edit_";

        /// <summary>
        /// Prefix of the delete privilege.
        /// </summary>
        public const string DeletePrefix = "Delete_";

        /// <summary>
        /// Prefix of the search privilege.
        /// </summary>
        public const string SearchPrefix = "Search_";

        /// <summary>
        /// Prefix of the execute privilege.
        /// </summary>
        public const string ExecutePrefix = "Execute_";
    }
}
