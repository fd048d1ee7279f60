/*
 * Declares an empty, internal placeholder proxy class with no members.
 */
using NorbeVex.Library;
using NorbeVex.Reporting.DataSources.ServiceContracts;

namespace NorbeVex.Reporting.DataSources.ServiceProxies
{
    class ImageSourceProxy
    {
    }
}
