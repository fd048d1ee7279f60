/*
 * Reads one named property of a JSON object as a string or as a string array. Both methods return
 * null instead of throwing when the object, the name or the property is missing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public static class ProfileJObjectExtensions
    {
        public static string GetPropertyValue(this JObject user, string propertyName)
        {
            if (user == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            JToken token;
            // The name must match as given. ToString renders object and array values as JSON text,
            // not just scalars.
            if (user.TryGetValue(propertyName, out token))
            {
                return token.ToString();
            }

            return null;
        }

        public static string[] GetPropertyValueArray(this JObject user, string propertyName)
        {
            if (user == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            JToken token;
            if (!user.TryGetValue(propertyName, out token))
            {
                return null;
            }

            // A JArray is converted element by element. Any other token becomes a one-element
            // array, so "admin" gives ["admin"].
            if (token is JArray)
            {
                return token.ToObject<string[]>();
            }
            else
            {
                return new[] { token.ToString() };
            }
        }
    }
}
