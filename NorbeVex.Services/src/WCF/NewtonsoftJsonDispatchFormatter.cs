using System;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace NorbeVex.Services.WCF
{
    /// <summary>
    /// Writes an operation's reply as JSON with Json.NET, as a raw "application/json" body.
    /// </summary>
    class NewtonsoftJsonDispatchFormatter : IDispatchMessageFormatter
    {
        private readonly OperationDescription operation;
        private readonly bool isRequest;

        public NewtonsoftJsonDispatchFormatter(OperationDescription operation, bool isRequest)
        {
            this.operation = operation;
            this.isRequest = isRequest;
        }

        /// <summary>
        /// Requests are read by the endpoint's own formatter; this one writes replies.
        /// </summary>
        public void DeserializeRequest(Message message, object[] parameters)
        {
            throw new NotSupportedException("The JSON formatter of operation " + operation.Name + " writes replies only.");
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
            string action = operation.Messages.Count > 1 ? operation.Messages[1].Action : null;
            Message reply = Message.CreateMessage(messageVersion, action, new RawBodyWriter(body));
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            HttpResponseMessageProperty http = new HttpResponseMessageProperty();
            http.Headers[HttpResponseHeader.ContentType] = "application/json";
            reply.Properties.Add(HttpResponseMessageProperty.Name, http);
            return reply;
        }

        /// <summary>
        /// The raw body as the web encoder expects it: the bytes in a Binary element.
        /// </summary>
        class RawBodyWriter : BodyWriter
        {
            private readonly byte[] content;

            public RawBodyWriter(byte[] content) : base(true)
            {
                this.content = content;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement("Binary");
                writer.WriteBase64(content, 0, content.Length);
                writer.WriteEndElement();
            }
        }
    }
}
