using System;

namespace NorbeVex.Services
{
    /// <summary>    
    /// Purpose: To have interface for Entity post processing
    ///          All CRUD post processing will be implemented here 
    /// </summary>
    public interface IEntityPostProcessor:IPostProcessorProvider
    {
        /// <summary>
        /// Entity Post Fetch
        /// Processes after fetching the object
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        Boolean PostFetch(Object entity, params Object[] args);

        /// <summary>
        /// Entity Post Search
        /// Processes after search a set of objects
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        Boolean PostSearch(Object entity, params Object[] args);
    }
}
