/*
 * Implements IImageSourceService with an empty body, adding no members or state.
 */
#region


using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.ServiceContracts;

#endregion

namespace NorbeVex.Reporting.DataSources.Services
{
    public class ImageSourceService : IImageSourceService
    {
    }
}
