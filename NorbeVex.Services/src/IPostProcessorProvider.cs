using System;

namespace NorbeVex.Services
{
    /// <summary>
    /// Hooks that run after insert, update, delete, permanent delete and activate. Each takes the
    /// record's reference id, the entity and extra arguments, and returns a Boolean.
    /// IEntityPostProcessor adds fetch and search hooks that take no reference id.
    /// </summary>
    public interface IPostProcessorProvider
    {
        /// <summary>
        /// To Provide Post Processor for Insert Function ByReferenceId
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        Boolean PostProcessorInsert(string referenceId, object entity, params Object[] args);

        /// <summary>
        /// To Provide Post Processor for Update Function ByReferenceId
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        Boolean PostProcessorUpdate(string referenceId, object entity, params Object[] args);

        /// <summary>
        /// To Provide Post Processor for Delete Function ByReferenceId
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        Boolean PostProcessorDelete(string referenceId, object entity, params Object[] args);

        /// <summary>
        /// To Provide Post Processor for Permanent Delete Function ByReferenceId
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        Boolean PostProcessorPermanentDelete(string referenceId, object entity, params Object[] args);

        /// <summary>
        /// To Provide Post Processor for Activate Function ByReferenceId
        /// </summary>
        /// <param name="referenceId"></param>
        /// <returns></returns>
        Boolean PostProcessorActivate(string referenceId, object entity, params Object[] args);
    }
}
