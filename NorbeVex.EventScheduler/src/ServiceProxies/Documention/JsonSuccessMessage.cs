namespace NorbeVex.EventScheduler.ServiceProxies.Documention
{
    /// <summary>
    /// The JSON answer of a screen action that succeeded: { Success: message }.
    /// </summary>
    public class JsonSuccessMessage<T>
    {
        public JsonSuccessMessage(T success)
        {
            this.Success = success;
        }

        public T Success { get; private set; }
    }
}
