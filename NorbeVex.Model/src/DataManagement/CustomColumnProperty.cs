namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// A max length of zero serves as the default for custom fields.
    /// </summary>
    public static class CustomColumnProperty
    {
        /// <summary>
        /// Default field max length
        /// </summary>
        public const int defaultMaxLength = 0;
    }
    
}
