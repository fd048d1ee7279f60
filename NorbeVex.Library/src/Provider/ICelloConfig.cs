namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Wraps NorbeVex configuration in a provider model
    /// Also offers MULTI-TENANCY 
    /// </summary>
    /// <typeparam name="T">Name of the Config element</typeparam>
    public interface ICelloConfig<T> where T : class
    {
        /// <summary>
        /// Gets the configuration value a specified path
        /// </summary>
        /// <param name="path">config file jpath</param>
        /// <returns></returns>
        T Get(string path);

        /// <summary>
        /// Gets the configuration value from default path
        /// </summary>
        /// <returns></returns>
        T Get();
    }
}
