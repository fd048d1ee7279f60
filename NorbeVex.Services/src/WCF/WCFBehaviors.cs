/*
 * Wires tenant checks, fault translation, username authentication and XML/JSON REST formatting
 * into the WCF dispatch pipeline. The endpoint behavior, exposed to configuration through its
 * extension element, attaches the operation behavior to each contract operation, and that behavior
 * replaces the operation's dispatch invoker with a TenantIdParameterValidator that wraps the
 * original. CelloWCFErrorHandler logs errors and turns business rule exceptions that carry data
 * into typed SOAP faults, while ClientValidator authenticates user names of the form company/user.
 * For REST endpoints, CelloWebHttpBehavior installs a reply formatter that picks XML or JSON per
 * request, and replaces the web HTTP error handler with one that writes exceptions as a 400
 * response body in the requested format.
 */
using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.ServiceContracts.UserManagement;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace NorbeVex.Services.WCF
{
    /// <summary>
    /// NorbeVex Operation Specific Behavior - Used to Pre-validate Tenant Value in Parameter/Result
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BLOperationBehavior : Attribute, IOperationBehavior
    {
        #region IOperationBehavior Members

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        /// <summary>
        /// Runs on the service side only. The existing invoker is captured first and handed to the
        /// wrapper, so the original operation still executes after the tenant checks pass.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            IOperationInvoker invoker = dispatchOperation.Invoker;
            dispatchOperation.Invoker = new TenantIdParameterValidator(invoker);
        }

        #endregion
    }

    /// <summary>
    /// NorbeVex Service Specific Behavior - Used to iterate Service Operations
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BLSecurityEndpointBehavior : Attribute, IEndpointBehavior
    {
        #region IEndpointBehavior Members

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Behaviors is keyed by type, so an operation that already carries the attribute does
            // not get a second one, and this code does not wrap its invoker twice.
            foreach (var od in endpoint.Contract.Operations)
                if (!od.Behaviors.Contains(typeof(BLOperationBehavior)))
                    od.Behaviors.Add(new BLOperationBehavior());

            // Each endpoint this behavior is applied to gets its own inspector instance.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add
                (new BLSecurityInspector());
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        #endregion
    }

    /// <summary>
    /// Custom BehaviorExtension to expose our custom behavior via config.
    /// </summary>
    public class BLSecurityExtensionElement : BehaviorExtensionElement
    {
        /// <summary>
        /// BehaviorType and CreateBehavior must name the same type, so that a configured element
        /// yields the endpoint behavior.
        /// </summary>
        public override Type BehaviorType
        {
            get { return typeof(BLSecurityEndpointBehavior); }
        }
        protected override object CreateBehavior()
        {
            return new BLSecurityEndpointBehavior();
        }
    }

    /// <summary>
    /// Cello WCF Error Handler (for declarative complex fault handling)
    /// </summary>
    public class CelloWCFErrorHandler : System.ServiceModel.Dispatcher.IErrorHandler
    {

        /// <summary>
        /// Logs the error and tells whether it has been handled
        /// </summary>
        public bool HandleError(Exception error)
        {
            // Every error is logged before the decision, including faults that are left to WCF.
            ExceptionService.HandleException(error);

            //let WCF handle declarative fault
            if (error is FaultException)
                return false;

            //handle business rule validation error
            else if (error is BusinessRuleException && error.Data != null && error.Data.Count > 0)
            {
                // Returning true marks the error as handled. Only business rule exceptions with at
                // least one Data entry qualify, which is the same condition ProvideFault uses to
                // build its typed fault.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Translate outgoing exceptions and replace them with the configured FaultExceptions.
        /// </summary>
        /// <param name="error"></param>
        /// <param name="version"></param>
        /// <param name="fault"></param>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            //let WCF handle declarative fault
            if (error is FaultException)
                return;

            //handle business rule validation error
            else if (error is BusinessRuleException && error.Data != null && error.Data.Count > 0)
            {
                // The exception message and its Data dictionary become the fault detail. A
                // business rule exception with empty Data does not enter this branch, so fault is
                // left unchanged.
                FaultException<BusinessRuleFault> serFault = new FaultException<BusinessRuleFault>(new BusinessRuleFault(
                        error.Message, error.Data),
                        new FaultReason("Entity business rule validation error."), new FaultCode("BusinessRuleFault"));

                MessageFault message = serFault.CreateMessageFault();
                // The reply is built for the caller's message version and reuses the fault's
                // action.
                fault = Message.CreateMessage(version, message, serFault.Action);
            }
        }
    }

    /// <summary>
    /// WCF - custom username validator for service authentication
    /// </summary>
    public class ClientValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            // Both parts are required, so an empty password is rejected before any user lookup.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                throw new SecurityTokenException("CompanyCode/UserName and password required!");
            }

            IUserDetailsService userDetailsService = ServiceLocator.Resolve<IUserDetailsService>();

            //Handle specific tenant cases.
            string[] credentials = userName.Split('/');

            // Example: 'C1/u1' splits into company code 'C1' and user 'u1'. A name with no slash,
            // or with two slashes such as 'C1/u1/x', skips validation and reaches the generic
            // rejection below.
            if (credentials.Length == 2)
            {
                string compCode = credentials[0];
                string uName = credentials[1];

                try
                {
                    // A false result throws nothing here; it drops through to the generic
                    // rejection, as does any exception other than the three caught below.
                    if (userDetailsService.ValidateUser(uName, password, compCode))
                        return;
                }
                catch (NorbeVex.ServiceContracts.LicenseManagement.LicenseException ex)
                {
                    // License, deactivation and lockout exceptions are rethrown as
                    // SecurityTokenException with their own message, so the specific reason is
                    // reported as an authentication failure.
                    throw new SecurityTokenException(ex.Message);
                }
                catch (NorbeVex.ServiceContracts.UserManagement.UserDeactivateException ex)
                {
                    throw new SecurityTokenException(ex.Message);
                }
                catch (NorbeVex.ServiceContracts.UserManagement.UserLockedOutException ex)
                {
                    throw new SecurityTokenException(ex.Message);
                }
            }

            // Reached for malformed names and failed validations alike. The message echoes the
            // supplied user name but not the password.
            throw new SecurityTokenException(string.Format(CultureInfo.InvariantCulture, "Please provide valid CompanyCode/UserName ('{0}') and password!", userName));
        }
    }

    /// <summary>
    /// NorbeVex REST Behavior Extension
    /// </summary>
    public class CelloRestBehaviorExtensionElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(CelloWebHttpBehavior); }
        }
        protected override object CreateBehavior()
        {
            return new CelloWebHttpBehavior();
        }
    }

    /// <summary>
    /// NorbeVex custom REST Behavior to support json request & response formatter
    /// </summary>
    public class CelloWebHttpBehavior : WebHttpBehavior
    {
        public override void Validate(ServiceEndpoint endpoint)
        {
            base.Validate(endpoint);

            // Inspects the binding's own elements, so a custom binding passes as long as it
            // contains a web message encoding element.
            if (endpoint.Binding.CreateBindingElements().Find<WebMessageEncodingBindingElement>() == null)
            {
                throw new InvalidOperationException("This behavior must be used in an endpoint with the WebHttpBinding (or a custom binding with the WebMessageEncodingBindingElement).");
            }
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // remove and save existing error handler
            int count = endpointDispatcher.ChannelDispatcher.ErrorHandlers.Count;
            // Example: with one handler already registered, count is 1 and the base call adds the
            // web HTTP handler at index 1. That entry is then removed and wrapped. This relies on
            // the base call appending its handler at the end of the list.
            base.AddServerErrorHandlers(endpoint, endpointDispatcher);
            IErrorHandler webHttpErrorHandler = endpointDispatcher.ChannelDispatcher.ErrorHandlers[count];
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.RemoveAt(count);

            // add our error handler
            CelloRestErrorHandler restErrorHandler = new CelloRestErrorHandler(webHttpErrorHandler);
            // The wrapper ends up as the last handler, in the position the base handler would have
            // held.
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(restErrorHandler);
        }

        protected override System.ServiceModel.Dispatcher.IDispatchMessageFormatter GetRequestDispatchFormatter(System.ServiceModel.Description.OperationDescription operationDescription, System.ServiceModel.Description.ServiceEndpoint endpoint)
        {
            // Requests keep the standard web HTTP formatter; only replies are switched between XML
            // and JSON.
            return base.GetRequestDispatchFormatter(operationDescription, endpoint);
        }

        /// <summary>
        /// Get response formatter to serialize operation response in dynamic content type.
        /// FYI - This is called once per operation.
        /// </summary>
        /// <param name="operationDescription"></param>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        protected override System.ServiceModel.Dispatcher.IDispatchMessageFormatter GetReplyDispatchFormatter(System.ServiceModel.Description.OperationDescription operationDescription, System.ServiceModel.Description.ServiceEndpoint endpoint)
        {
            // Messages[0] is the request and Messages[1], when present, is the reply, so a count
            // of one means a one-way operation.
            bool isVoidReturn = (operationDescription.Messages.Count > 1 && operationDescription.Messages[1].Body.ReturnValue.Type == typeof(void));
            if (operationDescription.Messages.Count == 1 || isVoidReturn)
            {
                // One-way and void operations have no result to format, so the standard formatter
                // is kept for them.
                return base.GetReplyDispatchFormatter(operationDescription, endpoint);
            }

            //supports dynamic response formatters (XML/JSON)
            var jsonFormatter = new NewtonsoftJsonDispatchFormatter(operationDescription, isRequest: false);
            // The operation's WebGet or WebInvoke attribute is set to XML before the base call, so
            // the base formatter serializes XML. JSON is left to the Newtonsoft formatter built
            // just above.
            SetWebMessageResponseFormat(operationDescription, WebMessageFormat.Xml);
            var xmlFormatter = base.GetReplyDispatchFormatter(operationDescription, endpoint);
            return new DynamicDispatchFormatter(jsonFormatter, xmlFormatter);
        }

        /// <summary>
        /// Changes only one attribute: WebGet takes precedence over WebInvoke, and an operation
        /// with neither attribute is left untouched.
        /// </summary>
        private static void SetWebMessageResponseFormat(OperationDescription operationDescription, WebMessageFormat format)
        {
            var webGet = operationDescription.Behaviors.Find<WebGetAttribute>();
            if (webGet != null)
            {
                webGet.ResponseFormat = format;
            }
            else
            {
                var webInvoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
                if (webInvoke != null)
                    webInvoke.ResponseFormat = format;
            }
        }

        /// <summary>
        /// Same precedence as the response variant: WebGet first, then WebInvoke, otherwise nothing
        /// is changed.
        /// </summary>
        private static void SetWebMessageRequestFormat(OperationDescription operationDescription, WebMessageFormat webMessageFormat)
        {
            var webGet = operationDescription.Behaviors.Find<WebGetAttribute>();
            if (webGet != null)
            {
                webGet.RequestFormat = webMessageFormat;
            }
            else
            {
                var webInvoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
                if (webInvoke != null)
                    webInvoke.RequestFormat = webMessageFormat;
            }
        }

        private static bool IsGetOperation(OperationDescription operationDescription)
        {
            if (operationDescription.Behaviors.Find<WebGetAttribute>() != null)
                return true;

            var webInvoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            // An operation counts as GET when it has WebGet, has no WebInvoke at all, or has a
            // WebInvoke whose method is GET in any letter case.
            return (webInvoke == null || webInvoke.Method.ToUpperInvariant() == "GET");
        }
    }

    /// <summary>
    /// Dynamically chooses between xml/json response formatters.
    /// </summary>
    class DynamicDispatchFormatter : IDispatchMessageFormatter
    {
        /// <summary>
        /// Both formatters are set by the constructor. The XML one also serves as the fallback
        /// whenever the response type matches neither format.
        /// </summary>
        public IDispatchMessageFormatter jsonDispatchMessageFormatter { get; set; }
        public IDispatchMessageFormatter xmlDispatchMessageFormatter { get; set; }

        public DynamicDispatchFormatter(IDispatchMessageFormatter jsonFormatter, IDispatchMessageFormatter xmlFormatter)
        {
            this.jsonDispatchMessageFormatter = jsonFormatter;
            this.xmlDispatchMessageFormatter = xmlFormatter;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            // The content type is read from the HTTP request property of the current operation
            // context, not from the message argument.
            var requestMessage = OperationContext.Current.RequestContext.RequestMessage;
            var property = (HttpRequestMessageProperty)requestMessage.Properties[HttpRequestMessageProperty.Name];
            var contentType = property.Headers[HttpRequestHeader.ContentType];

            // If the header is absent, or names neither XML nor JSON, no formatter runs and the
            // parameters keep their allocated values.
            if (contentType == null)
                return;

            // Substring checks also accept values with parameters, such as 'application/json;
            // charset=utf-8'. XML is tested first, so a header naming both formats uses the XML
            // formatter.
            bool isXml = contentType.Contains("text/xml") || contentType.Contains("application/xml");
            bool isJson = contentType.Contains("application/json") || contentType.Contains("text/javascript");

            if (isXml)
            {
                xmlDispatchMessageFormatter.DeserializeRequest(message, parameters);
            }
            else if (isJson)
            {
                jsonDispatchMessageFormatter.DeserializeRequest(message, parameters);
            }

        }
        #region IDispatchMessageFormatter Members

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            string acceptHeaderContentType = OperationContextHelper.GetResponseTypeFromRequestMessage();

            // XML is tested before JSON, and a missing, empty or unrecognised value falls through
            // to the XML fallback.
            if (!string.IsNullOrEmpty(acceptHeaderContentType))
            {
                bool isXmlResponse = acceptHeaderContentType.Contains("text/xml") || acceptHeaderContentType.Contains("application/xml");
                bool isJsonResponse = acceptHeaderContentType.Contains("application/json") || acceptHeaderContentType.Contains("text/javascript");

                if (isXmlResponse)
                {
                    return xmlDispatchMessageFormatter.SerializeReply(messageVersion, parameters, result);
                }
                else if (isJsonResponse)
                {
                    return jsonDispatchMessageFormatter.SerializeReply(messageVersion, parameters, result);
                }
            }

            //fallback - XML
            return xmlDispatchMessageFormatter.SerializeReply(messageVersion, parameters, result);
        }

        #endregion
    }

    /// <summary>
    /// Exception representation for REST responses
    /// </summary>
    class RestErrorMessageBodyWriter : BodyWriter
    {
        private Exception exception;
        /// <summary>
        /// Passing true marks the body as buffered, so it can be written more than once.
        /// </summary>
        public RestErrorMessageBodyWriter(Exception exception)
            : base(true)
        {
            this.exception = exception;
        }
        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            // A root element with type='object' follows the WCF JSON mapping, so a JSON response
            // becomes an object with name, message and innerexception members. In XML these stay
            // plain elements.
            writer.WriteStartElement("root");
            writer.WriteAttributeString("type", "object");
            WriteException(writer, this.exception);
            writer.WriteEndElement();
        }
        static void WriteException(XmlDictionaryWriter writer, Exception ex)
        {
            writer.WriteStartElement("name");
            writer.WriteString(ex.GetType().FullName);
            writer.WriteEndElement();
            writer.WriteStartElement("message");
            writer.WriteString(ex.Message);
            writer.WriteEndElement();

            // Inner exceptions nest recursively. For example, an exception with one inner
            // exception yields its own name and message plus an innerexception element that holds
            // the inner name and message.
            if (ex.InnerException != null)
            {
                writer.WriteStartElement("innerexception");
                WriteException(writer, ex.InnerException);
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// NorbeVex custom error handler for exceptions/faults in response pipeline.
    /// </summary>
    class CelloRestErrorHandler : IErrorHandler
    {
        private IErrorHandler webHttpErrorHandler;

        /// <summary>
        /// Keeps the web HTTP handler that the behavior removed from the dispatcher's list.
        /// </summary>
        public CelloRestErrorHandler(IErrorHandler webHttpErrorHandler)
        {
            this.webHttpErrorHandler = webHttpErrorHandler;
        }

        public bool HandleError(Exception error)
        {
            // Reports every error as handled, whatever its type. This handler does no logging of
            // its own.
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            string responseType = OperationContextHelper.GetResponseTypeFromRequestMessage();

            // Uses an exact comparison, unlike the substring checks in the reply formatter. Only
            // 'text/xml' or 'application/xml' selects XML; anything else, including a missing
            // value, selects JSON.
            bool isXmlResponse = (responseType == "text/xml" || responseType == "application/xml");
            // this error handler ensures that the response message format
            // matches the requested response type. The ReplyFormatter does not get called when there is an
            // error so the content-type is the default XML.
            WebOperationContext webOperationContext = WebOperationContext.Current;

            webOperationContext.OutgoingResponse.Format = (isXmlResponse ? WebMessageFormat.Xml : WebMessageFormat.Json);

            // this error handler will send back a formatted message body.
            fault = Message.CreateMessage(version, null, new RestErrorMessageBodyWriter(error));

            // add the appropriate response headers, e.g. mark it as an error response.
            HttpResponseMessageProperty rmp = new HttpResponseMessageProperty();
            // Every error, whatever its kind, is returned with status 400.
            rmp.StatusCode = HttpStatusCode.BadRequest;
            // The Content-Type header echoes the requested response type and adds a UTF-8 charset.
            rmp.Headers[HttpResponseHeader.ContentType] = string.Format(CultureInfo.InvariantCulture, "{0}; charset=utf-8", responseType);
            fault.Properties.Add(HttpResponseMessageProperty.Name, rmp);
            // The body format property tells the web encoder to write the body writer's output as
            // JSON or XML, matching the outgoing format set above.
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(isXmlResponse ? WebContentFormat.Xml : WebContentFormat.Json));
        }
    }
}
