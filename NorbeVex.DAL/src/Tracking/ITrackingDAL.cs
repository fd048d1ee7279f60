using System;
using NorbeVex.Library.Tracking;
using NorbeVex.Library;


namespace NorbeVex.DAL.Tracking
{
    /// <summary>
    /// Items a value to track its change.
    /// </summary>
    public interface ITrackingDAL
    {
        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityReference">The entity reference.</param>
        /// <param name="changes">The changes.</param>
        void SaveChanges(string entityName, string entityReference, Changes changes);

        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entitySchemaTableName">Name of the entity schema table.</param>
        /// <param name="entityReference">The entity reference.</param>
        /// <param name="changes">The changes.</param>
        void SaveChanges(string entityName, string entitySchemaTableName, string entityReference, Changes changes);

        /// <summary>
        /// Gets the changes.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityReference">The entity reference.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>An array of Changes matching the specified criteria.</returns>
        Changes[] GetChanges(string entityName, string entityReference, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Gets the changes.
        /// </summary>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityReference">The entity reference.</param>
        /// <param name="entitySchemaTableName">Name of the entity schema table.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        Changes[] GetChanges(string entityName, string entityReference, string entitySchemaTableName, DateTime startDate, DateTime endDate);
    }
}
