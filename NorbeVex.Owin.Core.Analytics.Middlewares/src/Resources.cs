namespace NorbeVex.Owin.Core.Analytics.Middlewares
{
    /// <summary>
    /// The messages of this assembly that the middlewares write.
    /// </summary>
    internal static class Resources
    {
        internal const string Exp_UserActivityException = "Error occurred while adding the user activity: ";
    }
}
