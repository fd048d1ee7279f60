using System;

namespace NorbeVex.Library
{
    /// <summary>
    /// Context shared between the introspection calls.
    /// </summary>
    public interface IIntrospectionContext
    {
        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        object State { get; set; }

        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        Exception Exception { get; set; }
    }
}
