// Stand-in for Microsoft.Owin.Security.DataHandler.Serializer: binary forms of an authentication
// ticket (identity, claims, properties) and of authentication properties.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;

namespace Microsoft.Owin.Security.DataHandler.Serializer
{
    public interface IDataSerializer<TModel>
    {
        byte[] Serialize(TModel model);

        TModel Deserialize(byte[] data);
    }

    public static class DataSerializers
    {
        public static IDataSerializer<AuthenticationTicket> Ticket { get; set; } = new TicketSerializer();

        public static IDataSerializer<AuthenticationProperties> Properties { get; set; } = new PropertiesSerializer();
    }

    public class PropertiesSerializer : IDataSerializer<AuthenticationProperties>
    {
        private const int FormatVersion = 1;

        public byte[] Serialize(AuthenticationProperties model)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(FormatVersion);
                Write(writer, model);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public AuthenticationProperties Deserialize(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                return reader.ReadInt32() == FormatVersion ? Read(reader) : null;
            }
        }

        public static void Write(BinaryWriter writer, AuthenticationProperties properties)
        {
            writer.Write(properties.Dictionary.Count);
            foreach (var pair in properties.Dictionary)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value ?? string.Empty);
            }
        }

        public static AuthenticationProperties Read(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            var dictionary = new Dictionary<string, string>(count);
            for (var i = 0; i < count; i++)
            {
                dictionary[reader.ReadString()] = reader.ReadString();
            }
            return new AuthenticationProperties(dictionary);
        }
    }

    public class TicketSerializer : IDataSerializer<AuthenticationTicket>
    {
        private const int FormatVersion = 3;

        /// <summary>
        /// These bytes differ from those of the public TicketSerializer, which writes default claim
        /// types, value types and issuers as a short marker and stores the identity's bootstrap
        /// token before the properties, so a ticket protected by one cannot be read by the other.
        /// </summary>
        public byte[] Serialize(AuthenticationTicket model)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(FormatVersion);
                var identity = model.Identity;
                writer.Write(identity.AuthenticationType ?? string.Empty);
                writer.Write(identity.NameClaimType);
                writer.Write(identity.RoleClaimType);
                var claims = identity.Claims.ToList();
                writer.Write(claims.Count);
                foreach (var claim in claims)
                {
                    writer.Write(claim.Type);
                    writer.Write(claim.Value);
                    writer.Write(claim.ValueType);
                    writer.Write(claim.Issuer);
                    writer.Write(claim.OriginalIssuer);
                }
                PropertiesSerializer.Write(writer, model.Properties);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public AuthenticationTicket Deserialize(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                if (reader.ReadInt32() != FormatVersion)
                {
                    return null;
                }
                var authenticationType = reader.ReadString();
                var nameClaimType = reader.ReadString();
                var roleClaimType = reader.ReadString();
                var count = reader.ReadInt32();
                var claims = new List<Claim>(count);
                for (var i = 0; i < count; i++)
                {
                    claims.Add(new Claim(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadString()));
                }
                var identity = new ClaimsIdentity(claims, authenticationType, nameClaimType, roleClaimType);
                return new AuthenticationTicket(identity, PropertiesSerializer.Read(reader));
            }
        }
    }
}
