/*
 * Calls a REST endpoint with parameters taken from RestMetadata. A parameter value starting with a
 * slash is an XPath read from the input XML, and any other value is used as written. The
 * parameters are form-url-encoded into one string: for GET and DELETE it is appended to the
 * address as a query, and for any non-GET method with a non-empty string it is also written as the
 * request body. The response body is returned as raw text, and network or HTTP failures are
 * rethrown as CelloServiceEndpointException.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using NorbeVex.Library;

#endregion

namespace NorbeVex.Integration.Services
{
    /// <summary>
    /// Web service client handling REST web services.
    /// </summary>
    public class RestWebServiceClient
    {
        private RestMetadata RestMetadata { get; set; }

        private string RestEndpointAddress { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestWebServiceClient"/> class.
        /// </summary>
        /// <param name="restEndpointAddress">The rest endpoint address.</param>
        /// <param name="restMetadata">The rest meta data.</param>
        public RestWebServiceClient(string restEndpointAddress, RestMetadata restMetadata)
        {
            this.RestEndpointAddress = restEndpointAddress;
            this.RestMetadata = restMetadata;
        }


        /// <summary>
        /// Invokes the web service.
        /// </summary>
        /// <param name="inputXml">The input XML.
        /// <code>
        /// string input = @"<InputTag>
        /// <RequestParameters>
        /// <RP><Key>Name</Key><Value>/Employees/Name</Value></RP>
        /// <RP><Key>Age</Key><Value>/Employees/Age</Value></RP>
        /// <RP><Key>Email</Key><Value>/Employees/Email</Value></RP>
        /// </RequestParameters>
        /// </InputTag>";
        /// </code> 
        /// </param>
        /// <returns>Response string for the web service.</returns>
        public string Invoke(string inputXml)
        {
            Dictionary<string, string> requestParameters = null;

            // With no configured parameters, requestParameters stays null and the request carries
            // no parameter values.
            if (this.RestMetadata.RequestParameters != null && this.RestMetadata.RequestParameters.Count > 0)
            {
                requestParameters = new Dictionary<string, string>();

                foreach (KeyValuePair<string, string> kvp in this.RestMetadata.RequestParameters)
                {
                    string key = null;

                    // A value starting with a slash, which includes a double slash, is an XPath
                    // into inputXml; e.g. /Employees/Age on <Employees><Age>40</Age></Employees>
                    // gives 40, while a value such as json is sent as written.
                    if (kvp.Value.StartsWith("//")
                        || kvp.Value.StartsWith("/"))
                    {
                        key = GetValue(kvp.Value, inputXml);
                    }
                    else
                    {
                        key = kvp.Value;
                    }

                    // A repeated key keeps the last value.
                    if (!requestParameters.ContainsKey(kvp.Key))
                    {
                        requestParameters.Add(kvp.Key, key);
                    }
                    else
                    {
                        requestParameters[kvp.Key] = key;
                    }
                }
            }

            return Invoke(requestParameters);
        }

        /// <summary>
        /// Gets the value for the given xpath and xml.
        /// </summary>
        /// <param name="xpath">The xpath.</param>
        /// <param name="xmlString">The XML string.</param>
        private string GetValue(string xpath, string xmlString)
        {
            // Invalid XPath or XML is logged and gives null, which GetRequestParamsString sends as
            // an empty value, e.g. Age=.
            string output = null;

            try
            {
                output = XmlHelper.EvaluateXPath(xpath, xmlString);
            }
            catch (ArgumentException argumentException)
            {
                ExceptionService.HandleException(argumentException, "GlobalExceptionLogger");
            }
            catch (XmlException xmlException)
            {
                ExceptionService.HandleException(xmlException, "GlobalExceptionLogger");
            }
            catch (XPathException xpathException)
            {
                ExceptionService.HandleException(xpathException, "GlobalExceptionLogger");
            }

            return output;
        }
        
        /// <summary>
        /// Invokes the specified request parameters.
        /// </summary>
        /// <param name="requestParameters">The request parameters.</param>
        public string Invoke(Dictionary<string, string> requestParameters)
        {
            // Public overload; callers that pass a dictionary directly skip the XPath resolution
            // in Invoke(string).
            string requestBody = GetRequestParamsString(requestParameters);

            return GetResponse(requestBody);
        }

        /// <summary>
        /// Gets the request parameters.
        /// </summary>
        /// <param name="requestParameters">The request parameters.</param>
        private string GetRequestParamsString(Dictionary<string, string> requestParameters)
        {
            StringBuilder builder = new StringBuilder();

            if (requestParameters != null && requestParameters.Count > 0)
            {
                // index counts the pairs written so far, so an ampersand goes only between pairs;
                // e.g. {a: 1 2, b: x&y} gives a=1+2&b=x%26y.
                int index = 0;

                foreach (KeyValuePair<string, string> pair in requestParameters)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0}={1}", HttpUtility.UrlEncode(pair.Key), HttpUtility.UrlEncode(pair.Value));

                    if (++index < requestParameters.Count)
                    {
                        builder.Append("&");
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Gets the response XML.
        /// </summary>
        private string GetResponse(string requestBody)
        {
            try
            {
                HttpWebRequest request = CreateWebRequest(requestBody);

                // GET never sends a body, because its parameters go into the URL built by
                // CreateWebRequest.
                if (!string.IsNullOrEmpty(requestBody) && this.RestMetadata.RequestMethod != HttpRequestMethod.GET)
                {
                    using (Stream stream = request.GetRequestStream())
                    {
                        // The body is written as UTF-8 bytes.
                        using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(requestBody)))
                        {
                            memoryStream.WriteTo(stream);
                        }
                    }
                }

                // GetResponse throws WebException both for transport errors and for HTTP error
                // status codes; both are wrapped below.
                WebResponse response = request.GetResponse();

                string output = null;

                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseStream))
                    {
                        // The response text is returned whole and is not parsed.
                        output = streamReader.ReadToEnd();
                    }
                }

                return output;
            }
            catch (WebException webException)
            {
                throw new CelloServiceEndpointException("Error while invoking the web service!", webException);
            }
            catch (HttpException httpException)
            {
                throw new CelloServiceEndpointException("Error while invoking the web service!", httpException);
            }
        }

        /// <summary>
        /// Creates the http web request.
        /// </summary>
        private HttpWebRequest CreateWebRequest(string queryString)
        {
            string reqUrl = this.RestEndpointAddress;

            // && binds tighter than ||, so the test reads as (query non-empty and GET) or DELETE;
            // a DELETE always gets the query appended, even an empty one.
            if (!string.IsNullOrEmpty(queryString) && this.RestMetadata.RequestMethod == HttpRequestMethod.GET ||
                this.RestMetadata.RequestMethod == HttpRequestMethod.DELETE)
            {
                // An address that already has a query gets an ampersand, otherwise a question
                // mark.
                if (reqUrl.Contains('?'))
                {
                    reqUrl = reqUrl + "&" + queryString;
                }
                else
                {
                    reqUrl = reqUrl + "?" + queryString;
                }
            }

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(reqUrl);

            webRequest.KeepAlive = false;
            // RequestTimeout is in seconds; e.g. 30 gives 30000 ms.
            webRequest.Timeout = this.RestMetadata.RequestTimeout * 1000;
            webRequest.ProtocolVersion = HttpVersion.Version11;
            // A null proxy sends the request directly rather than through a default proxy.
            webRequest.Proxy = null;

            // The content type is always form-urlencoded with the configured charset, e.g.
            // application/x-www-form-urlencoded;charset="utf-8", while the configured ContentType
            // becomes the Accept header.
            webRequest.ContentType = string.Format(CultureInfo.InvariantCulture, "{0};charset=\"{1}\"", "application/x-www-form-urlencoded", this.RestMetadata.Encoding);
            webRequest.Accept = this.RestMetadata.ContentType;
            // The enum name is the HTTP verb, e.g. HttpRequestMethod.PUT gives PUT.
            webRequest.Method = this.RestMetadata.RequestMethod.ToString();

            if (this.RestMetadata.HeaderParameters != null && this.RestMetadata.HeaderParameters.Count > 0)
            {
                foreach (KeyValuePair<string, string> headerParameter in this.RestMetadata.HeaderParameters)
                {
                    // Headers.Set replaces any value already set for the same header name.
                    webRequest.Headers.Set(headerParameter.Key, headerParameter.Value);
                }
            }

            return webRequest;
        }

    }
}
