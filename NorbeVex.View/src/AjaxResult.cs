namespace NorbeVex.View
{
    /// <summary>
    /// The JSON body an action sends back to an ajax call that succeeded: its result.
    /// </summary>
    /// <typeparam name="T">Type of the result</typeparam>
    public class AjaxResult<T>
    {
        public AjaxResult(T result)
        {
            this.Result = result;
        }

        public T Result { get; set; }
    }
}
