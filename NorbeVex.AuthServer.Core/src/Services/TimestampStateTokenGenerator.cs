/*
 * Issues and checks expiry-based state tokens. GenerateToken writes a UTC end time in ticks as
 * text, protects it with the machine key under a fixed purpose, then Base64Url- and HTML-encodes
 * it. IsValid undoes those steps in reverse order and accepts the token until its end time passes.
 * The constructor reads the lifetime into a static field, so every new instance overwrites it for
 * all instances.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts;

namespace NorbeVex.AuthServer.Core.Services
{
    public class TimestampStateTokenGenerator : IStateTokenGenerator
    {
        public static int _tokenLifetimeInSeconds;

        // The end time is protected (encrypted and signed) with the machine key for this purpose, so
        // only this server can issue a token that IsValid accepts.
        private const string TokenPurpose = "NorbeVex.AuthServer.Core.Services.TimestampStateTokenGenerator";

        public TimestampStateTokenGenerator()
        {
            _tokenLifetimeInSeconds = AppSettingHelpers.GetValue<int>("StateTokenTtl");
        }

        public string GenerateToken()
        {
            // For example, with StateTokenTtl set to 300, the end time is five minutes after now.
            var endTimeInTicks = DateTime.UtcNow.AddSeconds(_tokenLifetimeInSeconds).Ticks;
            var tokenComponent = Encoding.UTF8.GetBytes(endTimeInTicks.ToString());
            var token = Base64Url.Encode(MachineKey.Protect(tokenComponent, TokenPurpose));
            return HttpUtility.HtmlEncode(token);
        }

        public bool IsValid(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("Token cannot be null or empty");
            }

            try
            {
                // This has to undo the HtmlEncode in GenerateToken before Base64Url decoding can
                // work.
                token = HttpUtility.HtmlDecode(token);
                var base64bytes = MachineKey.Unprotect(Base64Url.Decode(token), TokenPurpose);
                long ticks = 0;
                // A payload that is not numeric is rejected without throwing.
                if(!long.TryParse(Encoding.UTF8.GetString(base64bytes), out ticks))
                    return false;
                var tokenEndTime = new DateTime(ticks);
                // The check uses >=, so a token is still valid at its exact end tick.
                return tokenEndTime.Ticks >= DateTime.UtcNow.Ticks;
            }
            catch (Exception)
            {

                // Any exception from decoding or unprotecting, such as a tampered token or a
                // different purpose, gives false rather than reaching the caller.
                return false;
            }
        }

        public void Store(string token)
        {
            throw new System.NotImplementedException();
        }

        public bool InvalidateToken(string token)
        {
            throw new System.NotImplementedException();
        }
    }
}
