/*
 * Turns any unhandled Web API action exception into a 400 response whose JSON body holds the
 * exception's type name and message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using NorbeVex.View;
using NorbeVex.View.WebApi.ResponseModel;
using Newtonsoft.Json;

namespace NorbeVex.View.WebApi
{
    public class CelloExceptionFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            var response = new AjaxResponse<string, string>(context.Exception.GetType().Name, context.Exception.Message);
            // Because context.Response is replaced, this response is returned to the client
            // instead of the framework's default error result.
            context.Response = new HttpResponseMessage(HttpStatusCode.BadRequest)
            {
                Content = new StringContent(JsonConvert.SerializeObject(response)),                
                ReasonPhrase = "Error in processing your request."
            };
        }
    }
}
