namespace NorbeVex.View.WebApi.ResponseModel
{
    /// <summary>
    /// The body a Web API filter sends back when it answers for the action: the kind of the answer
    /// (such as "Validation", or the exception's type name) and its details.
    /// </summary>
    /// <typeparam name="TType">Type of the answer's kind</typeparam>
    /// <typeparam name="TDetails">Type of the answer's details</typeparam>
    public class AjaxResponse<TType, TDetails>
    {
        public AjaxResponse(TType type, TDetails details)
        {
            this.Type = type;
            this.Details = details;
        }

        public TType Type { get; set; }

        public TDetails Details { get; set; }
    }
}
