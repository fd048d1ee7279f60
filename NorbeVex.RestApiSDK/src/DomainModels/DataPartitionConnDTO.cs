namespace NorbeVex.RestApiSDK.DomainModels
{
    /// <summary>
    /// One connection string of DataPartitionClient.GetAllConnectionStrings. The web application
    /// serves no data partition endpoint, so no member is known yet.
    /// </summary>
    public class DataPartitionConnDTO
    {
    }
}
