/*
 * Maps each backup destination type to one service instance, which is created when it is
 * registered and returned by every lookup. The static constructor registers the database and file
 * services before any caller can use the registry.
 */
using System;
using System.Collections.Generic;

using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;

namespace NorbeVex.DataBackup.Services
{
    public static class BackupServiceFactory
    {
        internal static Dictionary<BackupDestinationType, IBackupService> serviceRegistry;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static BackupServiceFactory()
        {
            serviceRegistry = new Dictionary<BackupDestinationType, IBackupService>();

            Register(typeof(DBBackupService), BackupDestinationType.Database);
            Register(typeof(FileBackupService), BackupDestinationType.File);
        }

        public static void Register(Type serviceType, BackupDestinationType destinationType)
        {
            // The first registration for a destination type wins; later calls for that type create
            // nothing and are ignored.
            if (!serviceRegistry.ContainsKey(destinationType))
            {
                // Passing true lets a non-public parameterless constructor be used.
                serviceRegistry.Add(destinationType, (IBackupService)Activator.CreateInstance(serviceType, true));
            }
        }

        public static IBackupService GetService(BackupDestinationType destinationType)
        {
            if (serviceRegistry.ContainsKey(destinationType))
            {
                return serviceRegistry[destinationType];
            }

            // Unregistered destination types yield null rather than an exception.
            return null;
        }
    }
}
