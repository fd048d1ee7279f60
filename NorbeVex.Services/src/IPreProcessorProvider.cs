/*
 * Declares Boolean hooks run before activate, delete, insert, permanent delete and update of an
 * entity, each accepting extra arguments through params.
 */
namespace NorbeVex.Services
{
    public interface IPreProcessorProvider
    {
        bool PreProcessorActivate(string referenceId, object entity, params object[] args);
        bool PreProcessorDelete(string referenceId, object entity, params object[] args);
        /// <summary>
        /// Unlike the other hooks, insert takes no reference id.
        /// </summary>
        bool PreProcessorInsert(object entity, params object[] args);
        bool PreProcessorPermanentDelete(string referenceId, object entity, params object[] args);
        bool PreProcessorUpdate(string referenceId, object entity, params object[] args);
    }
}
