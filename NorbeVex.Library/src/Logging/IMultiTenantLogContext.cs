namespace NorbeVex.Library.Logging
{
    /// <summary>
    /// Dynamic addition of multi tenant log context and category
    /// </summary>
    public interface IMultiTenantLogContext
    {
        /// <summary>
        /// Initilize requird context value at run time based on requst
        /// </summary>
        void InitContext();
    }
}
