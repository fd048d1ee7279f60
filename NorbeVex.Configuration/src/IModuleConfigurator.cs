namespace NorbeVex.Configuration
{
    /// <summary>
    /// Interface for modules configuration configuration creation
    /// </summary>
    /// <description>
    /// This interface is for modules configuration configuration creation
    /// </description>
    public interface IModuleConfigurator
    {
        /// <summary>
        /// Configure modules configuration
        /// </summary>
        /// <description>
        /// This routine is used for Configure modules configuration
        /// </description>
        /// <param name="moduleConfiguration">The module configuration</param>
        void Configure(ModuleConfig moduleConfiguration);
    }
}
