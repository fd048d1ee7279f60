using System.Linq;
using System.Reflection;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// Cleans a posted form before it is used: every text field other than a password loses its
    /// surrounding blanks and any angle brackets, as the login pages put the values back into
    /// their script. A null form is left as it is.
    /// </summary>
    public static class InputSanitizer
    {
        public static void SanitizeInputs(object input)
        {
            if (input == null)
            {
                return;
            }

            var fields = input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.Name.IndexOf("Password", System.StringComparison.OrdinalIgnoreCase) < 0);
            foreach (var field in fields)
            {
                var value = (string)field.GetValue(input);
                if (value != null)
                {
                    field.SetValue(input, value.Replace("<", string.Empty).Replace(">", string.Empty).Trim());
                }
            }
        }
    }
}
