namespace NorbeVex.View
{
    /// <summary>
    /// The JSON body an action sends back in place of its data when the failure was handled: the error.
    /// </summary>
    /// <typeparam name="T">Type of the error</typeparam>
    public class HandledError<T>
    {
        public HandledError(T error)
        {
            this.Error = error;
        }

        public T Error { get; set; }
    }
}
