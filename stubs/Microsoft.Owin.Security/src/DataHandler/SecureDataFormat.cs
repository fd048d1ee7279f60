// Stand-in for Microsoft.Owin.Security.DataHandler: data formats that serialize, protect and
// base64url-encode tickets and properties, and read them back (null when tampered or foreign).
using System;
using Microsoft.Owin.Security.DataHandler.Encoder;
using Microsoft.Owin.Security.DataHandler.Serializer;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.Owin.Security.DataHandler
{
    public class SecureDataFormat<TData> : ISecureDataFormat<TData>
    {
        private readonly IDataSerializer<TData> _serializer;
        private readonly IDataProtector _protector;
        private readonly ITextEncoder _encoder;

        public SecureDataFormat(IDataSerializer<TData> serializer, IDataProtector protector, ITextEncoder encoder)
        {
            _serializer = serializer;
            _protector = protector;
            _encoder = encoder;
        }

        public string Protect(TData data)
        {
            return _encoder.Encode(_protector.Protect(_serializer.Serialize(data)));
        }

        public TData Unprotect(string protectedText)
        {
            try
            {
                if (string.IsNullOrEmpty(protectedText))
                {
                    return default(TData);
                }
                var data = _protector.Unprotect(_encoder.Decode(protectedText));
                return data == null ? default(TData) : _serializer.Deserialize(data);
            }
            catch (Exception)
            {
                // a tampered, truncated or foreign text reads as no data
                return default(TData);
            }
        }
    }

    public class TicketDataFormat : SecureDataFormat<AuthenticationTicket>
    {
        public TicketDataFormat(IDataProtector protector)
            : base(DataSerializers.Ticket, protector, TextEncodings.Base64Url)
        {
        }
    }

    public class PropertiesDataFormat : SecureDataFormat<AuthenticationProperties>
    {
        public PropertiesDataFormat(IDataProtector protector)
            : base(DataSerializers.Properties, protector, TextEncodings.Base64Url)
        {
        }
    }
}
