using System.Security.Principal;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Provides access to check if a principal has permissions to view a particular category/ entity/element
    /// </summary>
    public interface IEntitySecurityProvider
    {
        /// <summary>
        /// Checks whether the current principal has the right to access the category and condition represented by the key
        /// </summary>
        /// <param name="category">Category Name</param>
        /// <param name="key">Entity ID</param>
        /// <param name="principal">Principal running the request</param>
        bool CheckPermission(string category, string key, IPrincipal principal);

        /// <summary>
        ///  Checks whether the current principal has the right to access the category, entityname and column subElementName
        /// </summary>
        /// <param name="category">Category Name</param>
        /// <param name="entityName">Entity Name</param>
        /// <param name="entitySubElementName">Column </param>
        /// <param name="principal">Principal running the request</param>
        bool CheckPermission(string category, string entityName, string entitySubElementName, IPrincipal principal);

        /// <summary>
        /// Returns true if an entry exists for the specified key and subelement in the given category
        /// </summary>
        /// <param name="category">Category Name</param>
        /// <param name="key">Key used to store the entry, typically a entity ID</param>
        /// <param name="subElementName">Usually the column name in an entity. This is optional</param>
        bool HasEntry(string category, string key, string subElementName);
    }
}
