namespace NorbeVex.Library
{
    /// <summary>
    /// Defines how the services are hosted and invoked.
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// InProc = 0 is the default when no service type is set.
        /// </summary>
        InProc = 0,
        WCF = 1,
        REST = 2
    }
}
