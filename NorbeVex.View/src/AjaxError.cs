namespace NorbeVex.View
{
    /// <summary>
    /// The JSON body an action sends back to an ajax call that failed: the error's text.
    /// </summary>
    public class AjaxError
    {
        public string Error { get; set; }
    }
}
