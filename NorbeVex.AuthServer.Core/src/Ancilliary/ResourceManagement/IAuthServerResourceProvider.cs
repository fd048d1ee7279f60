/*
 * Declares lookup of localized resource strings and streams by name, optionally for a given
 * culture, plus Flush.
 */
namespace NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement
{
    public interface IAuthServerResourceProvider
    {
        string GetResourceString(string key);
        string GetString(string name, System.Globalization.CultureInfo culture);
        System.IO.UnmanagedMemoryStream GetStream(string name);
        System.IO.UnmanagedMemoryStream GetStream(string name, System.Globalization.CultureInfo culture);
        void Flush();
    }
}
