// Stand-in for the outside payment gateways the payment processors send to (PayPal's Adaptive
// Payments Pay, Preapproval and PreapprovalDetails calls, Authorize.Net's card charge and customer
// profiles). It listens on 127.0.0.1 and has taken no payment: every payment is answered unpaid
// (PayPal's name-value answer with a Failure ack, Authorize.Net's delimited answer with response
// code 2, declined); a preapproval gets its key but is never approved, as no payer approves it here
// (its details answer it unapproved, with the terms it was asked with); a customer profile it
// created holds no payment method, as no customer fills its hosted page. It keeps the requests it
// received.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace PaymentGateway
{
    /// <summary>
    /// Answers payment calls over HTTP on a background thread, one request at a time. Each body is
    /// parsed into form fields and stored, then matched to an answer by the end of the URL's path,
    /// or else by its x_type field. The lock on the request list also guards the preapproval and
    /// profile stores, which only Answer touches. Requests hands out a copy of the list. Dispose
    /// closes the listener, which makes GetContext throw and ends the loop.
    /// </summary>
    public sealed class PaymentGatewayStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<NameValueCollection> requests = new List<NameValueCollection>();
        private readonly HashSet<string> customerProfiles = new HashSet<string>();
        private readonly Dictionary<string, NameValueCollection> preapprovals = new Dictionary<string, NameValueCollection>();

        public PaymentGatewayStandIn(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The form fields of each payment request received so far.</summary>
        public IList<NameValueCollection> Requests
        {
            get { lock (requests) { return requests.ToArray(); } }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                NameValueCollection form = ParseForm(body);
                string answer;
                lock (requests)
                {
                    requests.Add(form);
                    answer = Answer(context.Request.Url.AbsolutePath, form);
                }

                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, NameValueCollection form)
        {
            if (path.EndsWith("/AdaptivePayments/Pay", StringComparison.OrdinalIgnoreCase))
            {
                return "responseEnvelope.ack=Failure&paymentExecStatus=ERROR&error(0).errorId=580001&error(0).category=Application&error(0).severity=Error&error(0).message=" + WebUtility.UrlEncode("The payment was declined.");
            }

            if (path.EndsWith("/AdaptivePayments/Preapproval", StringComparison.OrdinalIgnoreCase))
            {
                string key = "PA-" + Guid.NewGuid().ToString("N");
                preapprovals[key] = form;
                return "responseEnvelope.ack=Success&preapprovalKey=" + key;
            }

            if (path.EndsWith("/AdaptivePayments/PreapprovalDetails", StringComparison.OrdinalIgnoreCase))
            {
                NameValueCollection preapproval;
                // Keys live only in this process's memory, so a key from an earlier run, or a
                // request with no key, gets the Failure answer.
                if (!preapprovals.TryGetValue(form["preapprovalKey"] ?? string.Empty, out preapproval))
                {
                    return "responseEnvelope.ack=Failure&error(0).errorId=580022&error(0).category=Application&error(0).severity=Error&error(0).message=" + WebUtility.UrlEncode("The preapproval key is not valid.");
                }

                var answer = new StringBuilder("responseEnvelope.ack=Success&approved=false&status=ACTIVE");
                foreach (string name in new[] { "senderEmail", "currencyCode", "startingDate", "endingDate", "returnUrl", "cancelUrl" }.Where(n => !string.IsNullOrEmpty(preapproval[n])))
                {
                    answer.Append('&').Append(name).Append('=').Append(WebUtility.UrlEncode(preapproval[name]));
                }

                return answer.ToString();
            }

            string profileId = form["x_customer_profile_id"];
            switch (form["x_type"])
            {
                case "CREATE_CUSTOMER_PROFILE":
                    profileId = Guid.NewGuid().ToString("N");
                    customerProfiles.Add(profileId);
                    return "1|1|1|Successful.|||" + profileId + "|";
                case "GET_CUSTOMER_PROFILE":
                    return customerProfiles.Contains(profileId) ? "1|1|1|Successful.|||" + profileId + "|" : "3|1|3|The customer profile was not found.|||";
                case "GET_HOSTED_PROFILE_PAGE":
                    return customerProfiles.Contains(profileId) ? "1|1|1|Successful.|||" + Guid.NewGuid().ToString("N") : "3|1|3|The customer profile was not found.|||";
                default:
                    return "2|1|2|This transaction has been declined.||P|0";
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

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14341;
            using (new PaymentGatewayStandIn(port))
            {
                Console.WriteLine("Payment gateway stand-in on http://127.0.0.1:{0}/ (declines every payment)", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
