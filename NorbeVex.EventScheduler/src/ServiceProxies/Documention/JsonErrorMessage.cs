namespace NorbeVex.EventScheduler.ServiceProxies.Documention
{
    /// <summary>
    /// The JSON answer of a screen action that failed: { Error: message or errors }.
    /// </summary>
    public class JsonErrorMessage<T>
    {
        public JsonErrorMessage(T error)
        {
            this.Error = error;
        }

        public T Error { get; private set; }
    }
}
