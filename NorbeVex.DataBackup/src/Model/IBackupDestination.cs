namespace NorbeVex.DataBackup.Model
{
    /// <summary>
    /// Where a backup request writes to: a DBBackupDestination or a FileBackupDestination, chosen
    /// by the request's DestinationType.
    /// </summary>
    public interface IBackupDestination
    {
    }
}
