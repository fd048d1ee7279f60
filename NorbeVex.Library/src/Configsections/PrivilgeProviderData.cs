using NorbeVex.Library.Configuration;

namespace NorbeVex.Library.Configsections
{
    /// <summary>
    /// A provider entry of the "PriviligeProvider" section.
    /// </summary>
    public class PrivilgeProviderData : ProviderData
    {
    }
}
