// Stand-in for the Authorize.Net SDK's customer gateway: AuthorizeAndCapture and the customer
// profile calls (create, read, hosted profile page token) post form fields to the URL of the
// "AuthorizeNet.Url" app setting and read the pipe-delimited answer (response code, reason,
// message, authorization code, transaction or profile id or token, payment profile ids).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Text;

namespace AuthorizeNet
{
    public enum ServiceMode
    {
        Test,
        Live
    }

    public interface IGatewayResponse
    {
        bool Approved { get; }
        string Message { get; }
        string ResponseCode { get; }
        string AuthorizationCode { get; }
        string TransactionID { get; }
    }

    public class Order
    {
        public Order(string cardNumber, string cardCode, string expiration)
        {
            CardNumber = cardNumber;
            CardCode = cardCode;
            Expiration = expiration;
        }

        public string CardNumber { get; private set; }
        public string CardCode { get; private set; }
        public string Expiration { get; private set; }
        public decimal Amount { get; set; }
        public string InvoiceNumber { get; set; }
        public string Description { get; set; }
    }

    public class Customer
    {
        public string ProfileID { get; set; }
        public IList<string> PaymentProfileIds { get; set; }
    }

    public class CustomerGateway
    {
        private readonly string apiLogin;
        private readonly string transactionKey;
        private readonly ServiceMode mode;

        public CustomerGateway(string apiLogin, string transactionKey, ServiceMode mode)
        {
            this.apiLogin = apiLogin;
            this.transactionKey = transactionKey;
            this.mode = mode;
        }

        public IGatewayResponse AuthorizeAndCapture(Order order)
        {
            var form = new NameValueCollection();
            form["x_amount"] = order.Amount.ToString(CultureInfo.InvariantCulture);
            form["x_card_num"] = order.CardNumber;
            form["x_card_code"] = order.CardCode;
            form["x_exp_date"] = order.Expiration;
            form["x_invoice_num"] = order.InvoiceNumber;
            form["x_description"] = order.Description;
            return Post("AUTH_CAPTURE", form);
        }

        /// <summary>Creates a customer profile for the merchant's customer id.</summary>
        public Customer CreateCustomer(string merchantCustomerId)
        {
            return ToCustomer(Post("CREATE_CUSTOMER_PROFILE", new NameValueCollection { { "x_cust_id", merchantCustomerId } }));
        }

        public Customer GetCustomer(string profileId)
        {
            return ToCustomer(Post("GET_CUSTOMER_PROFILE", new NameValueCollection { { "x_customer_profile_id", profileId } }));
        }

        /// <summary>A token for the hosted page where the customer enters payment methods.</summary>
        public string GetHostedProfilePageToken(string profileId, string returnUrl, string returnUrlText)
        {
            var form = new NameValueCollection { { "x_customer_profile_id", profileId }, { "x_return_url", returnUrl }, { "x_return_url_text", returnUrlText } };
            return Approved(Post("GET_HOSTED_PROFILE_PAGE", form)).TransactionID;
        }

        private static Customer ToCustomer(GatewayResponse response)
        {
            return new Customer { ProfileID = Approved(response).TransactionID, PaymentProfileIds = response.Field(7).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) };
        }

        private static GatewayResponse Approved(GatewayResponse response)
        {
            if (!response.Approved)
            {
                throw new InvalidOperationException(response.Message);
            }

            return response;
        }

        private GatewayResponse Post(string type, NameValueCollection form)
        {
            string url = ConfigurationManager.AppSettings["AuthorizeNet.Url"];
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("No Authorize.Net gateway URL is configured.");
            }

            form["x_login"] = apiLogin;
            form["x_tran_key"] = transactionKey;
            // In the SDK the mode picks the sandbox or the live API host; here it is only sent as
            // the x_test_request field, as True or False, and the host always comes from the app
            // setting.
            form["x_test_request"] = (mode == ServiceMode.Test).ToString();
            form["x_type"] = type;
            using (var client = new WebClient())
            {
                string answer = Encoding.UTF8.GetString(client.UploadValues(url, form));
                return new GatewayResponse(answer.Split('|'));
            }
        }

        private sealed class GatewayResponse : IGatewayResponse
        {
            private readonly string[] fields;

            public GatewayResponse(string[] fields)
            {
                this.fields = fields;
            }

            public string Field(int index)
            {
                return index < fields.Length ? fields[index] : string.Empty;
            }

            public bool Approved { get { return Field(0) == "1"; } }
            public string ResponseCode { get { return Field(0); } }
            public string Message { get { return Field(3); } }
            public string AuthorizationCode { get { return Field(4); } }
            public string TransactionID { get { return Field(6); } }
        }
    }
}
