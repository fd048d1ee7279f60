using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using NorbeVex.DataBackup.Model;

namespace NorbeVex.DataBackup.ServiceContracts
{
    /// <summary>
    /// This interface declares the methods to manage the data backup internally.
    /// </summary>
    public interface IBackupService
    {
        /// <summary>
        /// Processes the backup.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="setting">The setting.</param>
         void Process(BackupRequest request, BackupSetting setting);
    }
}
