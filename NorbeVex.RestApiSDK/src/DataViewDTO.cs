namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// Data view of DataViewsClient. The web application serves no dataviews endpoint, so no member
    /// is known yet.
    /// </summary>
    public class DataViewDTO
    {
    }
}
