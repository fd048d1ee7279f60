/*
 * Turns a failed data store operation into a SettingsException that carries a resource-based
 * message and keeps the original exception as its inner exception.
 */
using System;
using NorbeVex.Model.SettingManagement;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Models.Clients.Settings;
using NorbeVex.AuthServer.Core.Models.Enumerations;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Services
{
    /// <summary>
    /// Exception handler helper class
    /// </summary>
    internal static class SettingExceptionHandler
    {
        /// <summary>
        /// Data store exceptions handler
        /// </summary>
        /// <param name="operationType">CRUD operation type</param>
        /// <param name="innerException">Inner exception</param>
        internal static void DataStoreExceptionsHandler(EntityAction operationType, Exception innerException)
        {
            string message = null;

            // Every case only breaks, so operationType has no effect: Read, Create, Update,
            // Delete, Search and DuplicatesCheck all get the same message.
            switch(operationType)
            {
                case EntityAction.Read:
                    break;

                case EntityAction.Create:
                    break;

                case EntityAction.Update:
                    break;

                case EntityAction.Delete:
                    break;

                case EntityAction.Search:
                    break;

                case EntityAction.DuplicatesCheck:
                    break;
            }

            message = AuthServerResourceManager.GetResourceString("Exception_SettingGetFailed");
            // The method never returns normally; every path reaches this throw, and the caught
            // error survives only as InnerException.
            throw new SettingsException(message, innerException);
        }
    }
}
