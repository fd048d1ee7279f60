namespace NorbeVex.Library
{
    /// <summary>
    /// Kinds of applications that can consume the platform.
    /// </summary>
    public enum ApplicationTypes
    {
        /// <summary>
        /// Explicit numbers stay put if members are reordered; don't renumber existing ones.
        /// </summary>
        Web = 0,
        Native = 1,
        Mobile = 2,
        Services = 3,
        Others = 4
    }
}
