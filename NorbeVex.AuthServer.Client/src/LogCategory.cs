namespace NorbeVex.AuthServer.Client
{
    /// <summary>
    /// Level at which LogFactory.Log writes a message.
    /// </summary>
    public enum LogCategory
    {
        Error,
        Info,
        Warning,
        Debug,
        Fatal
    }
}
