namespace NorbeVex.Configuration
{
    /// <summary>Interface for dynamic data (entity configuration) configuration creation</summary>
    /// <description>
    /// This interface is for dynamic data (entity configuration) configuration creation
    /// </description>
    public interface IEntityConfigurator
    {
        /// <summary>Configure Entity Configuration</summary>
        /// <description>
        /// This routine is used for Configure Entity Configuration
        /// </description>
        /// <serial>30.1</serial>
        void Configure(EntityConfig entityConfiguration);
    }
}
