// Stand-in for the PayPal Adaptive Payments SDK's Pay, Preapproval and PreapprovalDetails calls and
// their request and response types. The request is posted as name-value pairs to the "endpoint"
// property of the configuration (AdaptivePayments/<operation> under it) and the name-value answer
// is read back into a PayResponse, PreapprovalResponse or PreapprovalDetailsResponse.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using PayPal.AdaptivePayments.Model;

namespace PayPal.AdaptivePayments
{
    public class AdaptivePaymentsService
    {
        private readonly Dictionary<string, string> config;

        public AdaptivePaymentsService(Dictionary<string, string> config)
        {
            this.config = config;
        }

        public PayResponse Pay(PayRequest payRequest)
        {
            var form = new NameValueCollection();
            form["requestEnvelope.errorLanguage"] = payRequest.requestEnvelope.errorLanguage;
            form["actionType"] = payRequest.actionType;
            form["cancelUrl"] = payRequest.cancelUrl;
            form["returnUrl"] = payRequest.returnUrl;
            form["currencyCode"] = payRequest.currencyCode;
            form["preapprovalKey"] = payRequest.preapprovalKey;
            form["senderEmail"] = payRequest.senderEmail;
            form["memo"] = payRequest.memo;
            form["reverseAllParallelPaymentsOnError"] = payRequest.reverseAllParallelPaymentsOnError.ToString();
            for (int i = 0; i < payRequest.receiverList.receiver.Count; i++)
            {
                Receiver receiver = payRequest.receiverList.receiver[i];
                string prefix = "receiverList.receiver(" + i.ToString(CultureInfo.InvariantCulture) + ").";
                form[prefix + "amount"] = Convert.ToString(receiver.amount, CultureInfo.InvariantCulture);
                form[prefix + "email"] = receiver.email;
                form[prefix + "primary"] = receiver.primary.ToString();
                form[prefix + "invoiceId"] = receiver.invoiceId;
                form[prefix + "paymentType"] = receiver.paymentType;
            }

            return PayResponse.FromNameValues(Post("Pay", form));
        }

        public PreapprovalResponse Preapproval(PreapprovalRequest preapprovalRequest)
        {
            var form = new NameValueCollection();
            form["requestEnvelope.errorLanguage"] = preapprovalRequest.requestEnvelope.errorLanguage;
            form["cancelUrl"] = preapprovalRequest.cancelUrl;
            form["returnUrl"] = preapprovalRequest.returnUrl;
            form["currencyCode"] = preapprovalRequest.currencyCode;
            form["startingDate"] = preapprovalRequest.startingDate;
            form["endingDate"] = preapprovalRequest.endingDate;
            form["senderEmail"] = preapprovalRequest.senderEmail;
            NameValueCollection values = Post("Preapproval", form);
            PayResponse envelope = PayResponse.FromNameValues(values);
            return new PreapprovalResponse { responseEnvelope = envelope.responseEnvelope, preapprovalKey = values["preapprovalKey"], error = envelope.error };
        }

        public PreapprovalDetailsResponse PreapprovalDetails(PreapprovalDetailsRequest preapprovalDetailsRequest)
        {
            var form = new NameValueCollection();
            form["requestEnvelope.errorLanguage"] = preapprovalDetailsRequest.requestEnvelope.errorLanguage;
            form["preapprovalKey"] = preapprovalDetailsRequest.preapprovalKey;
            NameValueCollection values = Post("PreapprovalDetails", form);
            PayResponse envelope = PayResponse.FromNameValues(values);
            bool approved;
            // Only these fields are read from the answer. The SDK's details response also carries
            // the amounts, payment counts and limits of the preapproval, and any of those sent
            // back are dropped here.
            return new PreapprovalDetailsResponse
            {
                responseEnvelope = envelope.responseEnvelope,
                error = envelope.error,
                approved = bool.TryParse(values["approved"], out approved) ? approved : (bool?)null,
                status = values["status"],
                senderEmail = values["senderEmail"],
                currencyCode = values["currencyCode"],
                startingDate = values["startingDate"],
                endingDate = values["endingDate"],
                returnUrl = values["returnUrl"],
                cancelUrl = values["cancelUrl"]
            };
        }

        private NameValueCollection Post(string operation, NameValueCollection form)
        {
            string endpoint;
            if (config == null || !config.TryGetValue("endpoint", out endpoint) || string.IsNullOrEmpty(endpoint))
            {
                throw new InvalidOperationException("No PayPal endpoint is configured.");
            }

            string user, password;
            config.TryGetValue("account0.apiUsername", out user);
            config.TryGetValue("account0.apiPassword", out password);
            using (var client = new WebClient())
            {
                // Only the user id and password headers are sent. The PayPal SDK also sends the
                // API signature and the application id from the account settings, so an endpoint
                // that requires them will refuse these calls.
                client.Headers["X-PAYPAL-SECURITY-USERID"] = user ?? string.Empty;
                client.Headers["X-PAYPAL-SECURITY-PASSWORD"] = password ?? string.Empty;
                client.Headers["X-PAYPAL-REQUEST-DATA-FORMAT"] = "NV";
                client.Headers["X-PAYPAL-RESPONSE-DATA-FORMAT"] = "NV";
                byte[] answer = client.UploadValues(endpoint.TrimEnd('/') + "/AdaptivePayments/" + operation, form);
                return ParseForm(Encoding.UTF8.GetString(answer));
            }
        }

        // Form fields of a name-value body (System.Web's parser would start ASP.NET's configuration).
        private static NameValueCollection ParseForm(string body)
        {
            var values = new NameValueCollection();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                values.Add(WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals)), equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1)));
            }

            return values;
        }
    }
}

namespace PayPal.AdaptivePayments.Model
{
    public enum AckCode
    {
        SUCCESS,
        FAILURE,
        WARNING,
        SUCCESSWITHWARNING,
        FAILUREWITHWARNING,
        PARTIALSUCCESS
    }

    public class RequestEnvelope
    {
        public RequestEnvelope(string errorLanguage)
        {
            this.errorLanguage = errorLanguage;
        }

        public string errorLanguage { get; set; }
    }

    public class ResponseEnvelope
    {
        /// <summary>
        /// Only the acknowledgement is kept here. The SDK's response envelope also holds the
        /// timestamp, correlation id and build of the answer.
        /// </summary>
        public AckCode? ack { get; set; }
    }

    public class Receiver
    {
        public Receiver(decimal? amount)
        {
            this.amount = amount;
        }

        public decimal? amount { get; set; }
        public string email { get; set; }
        public bool? primary { get; set; }
        public string invoiceId { get; set; }
        public string paymentType { get; set; }
    }

    public class ReceiverList
    {
        public List<Receiver> receiver { get; set; }
    }

    public class PayRequest
    {
        public PayRequest(RequestEnvelope requestEnvelope, string actionType, string cancelUrl, string currencyCode, ReceiverList receiverList, string returnUrl)
        {
            this.requestEnvelope = requestEnvelope;
            this.actionType = actionType;
            this.cancelUrl = cancelUrl;
            this.currencyCode = currencyCode;
            this.receiverList = receiverList;
            this.returnUrl = returnUrl;
        }

        public RequestEnvelope requestEnvelope { get; set; }
        public string actionType { get; set; }
        public string cancelUrl { get; set; }
        public string currencyCode { get; set; }
        public ReceiverList receiverList { get; set; }
        public string returnUrl { get; set; }
        public string preapprovalKey { get; set; }
        public bool? reverseAllParallelPaymentsOnError { get; set; }
        public string senderEmail { get; set; }
        public string memo { get; set; }
    }

    public class PreapprovalRequest
    {
        public PreapprovalRequest(RequestEnvelope requestEnvelope, string cancelUrl, string currencyCode, string returnUrl, string startingDate)
        {
            this.requestEnvelope = requestEnvelope;
            this.cancelUrl = cancelUrl;
            this.currencyCode = currencyCode;
            this.returnUrl = returnUrl;
            this.startingDate = startingDate;
        }

        public RequestEnvelope requestEnvelope { get; set; }
        public string cancelUrl { get; set; }
        public string currencyCode { get; set; }
        public string returnUrl { get; set; }
        public string startingDate { get; set; }
        public string endingDate { get; set; }
        public string senderEmail { get; set; }
    }

    public class PreapprovalResponse
    {
        public ResponseEnvelope responseEnvelope { get; set; }
        public string preapprovalKey { get; set; }
        public List<ErrorData> error { get; set; }
    }

    public class PreapprovalDetailsRequest
    {
        public PreapprovalDetailsRequest(RequestEnvelope requestEnvelope, string preapprovalKey)
        {
            this.requestEnvelope = requestEnvelope;
            this.preapprovalKey = preapprovalKey;
        }

        public RequestEnvelope requestEnvelope { get; set; }
        public string preapprovalKey { get; set; }
    }

    public class PreapprovalDetailsResponse
    {
        public ResponseEnvelope responseEnvelope { get; set; }
        public List<ErrorData> error { get; set; }
        public bool? approved { get; set; }
        public string status { get; set; }
        public string senderEmail { get; set; }
        public string currencyCode { get; set; }
        public string startingDate { get; set; }
        public string endingDate { get; set; }
        public string returnUrl { get; set; }
        public string cancelUrl { get; set; }
    }

    public class ErrorData
    {
        public long? errorId { get; set; }
        public string category { get; set; }
        public string exceptionId { get; set; }
        public string message { get; set; }
        public string severity { get; set; }
    }

    public class PayError
    {
        public ErrorData error { get; set; }
    }

    public class PayErrorList
    {
        public List<PayError> payError { get; set; }
    }

    public class PayResponse
    {
        public ResponseEnvelope responseEnvelope { get; set; }
        public string payKey { get; set; }
        public string paymentExecStatus { get; set; }
        public PayErrorList payErrorList { get; set; }
        public List<ErrorData> error { get; set; }

        internal static PayResponse FromNameValues(NameValueCollection values)
        {
            var response = new PayResponse
            {
                responseEnvelope = new ResponseEnvelope(),
                payKey = values["payKey"],
                paymentExecStatus = values["paymentExecStatus"],
                payErrorList = new PayErrorList { payError = new List<PayError>() },
                error = new List<ErrorData>()
            };
            AckCode ack;
            if (Enum.TryParse(values["responseEnvelope.ack"], true, out ack))
            {
                response.responseEnvelope.ack = ack;
            }

            for (int i = 0; values["error(" + i.ToString(CultureInfo.InvariantCulture) + ").message"] != null; i++)
            {
                response.error.Add(ReadError(values, "error(" + i.ToString(CultureInfo.InvariantCulture) + ")."));
            }

            for (int i = 0; values["payErrorList.payError(" + i.ToString(CultureInfo.InvariantCulture) + ").error.message"] != null; i++)
            {
                response.payErrorList.payError.Add(new PayError { error = ReadError(values, "payErrorList.payError(" + i.ToString(CultureInfo.InvariantCulture) + ").error.") });
            }

            return response;
        }

        private static ErrorData ReadError(NameValueCollection values, string prefix)
        {
            long errorId;
            return new ErrorData
            {
                errorId = long.TryParse(values[prefix + "errorId"], out errorId) ? errorId : (long?)null,
                category = values[prefix + "category"],
                exceptionId = values[prefix + "exceptionId"],
                message = values[prefix + "message"],
                severity = values[prefix + "severity"]
            };
        }
    }
}
