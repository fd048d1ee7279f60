namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Contract of the image source service; image sources have no operations yet.
    /// </summary>
    public interface IImageSourceService
    {
    }
}
