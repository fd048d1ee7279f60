/*
 * Holds the process-wide list of data event handlers that BaseDAL's constructor subscribes to each
 * new DAL. The static constructor fills the list once, from ConfigHelper feature switches, before
 * any member is first used. Register can add further handler types later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorbeVex.DAL;
using NorbeVex.DAL.Tracking;
using NorbeVex.Library.Helpers;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// DAL Extensions configuration
    /// </summary>
    public static class DalExtensionsConfiguration
    {
        private static IList<IDataEventHandler> _handlers;

        static DalExtensionsConfiguration()
        {
            _handlers = new List<IDataEventHandler>();
            RegisterDefaults();
        }

        ///<summary>
        /// Register handlers with the configuration
        ///</summary>
        public static void Register<T>()
                                where T : IDataEventHandler, new()
        {
            var inst = new T();

            // Duplicates are detected by exact runtime type. Calling the public RegisterDefaults
            // again therefore throws ArgumentException if any enabled handler is already present.
            if (_handlers.Any(x => x.GetType() == inst.GetType()))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Already {0} was registered!", inst.GetType()));
            }

            _handlers.Add(inst);
        } 

        /// <summary>
        /// Registers the defaults.
        /// </summary>
        public static void RegisterDefaults()
        {
            if (ConfigHelper.CanEnableExtendedFields())
            {
                Register<ExtendedDataEventHandler>();
            }

            if (ConfigHelper.CanEnableAuditTrail())
            {
                Register<DataTrackingEventHandler>();
            }

            if (ConfigHelper.EnableEntityCURDBusinessRule)
            {
                Register<EntityRuleEventHandler>();
            }
        }
        /// <summary>
        /// Gets the handlers.
        /// </summary>
        public static IEnumerable<IDataEventHandler> GetHandlers()
        {
            // This returns the live list rather than a copy, so DAL objects constructed after a
            // later Register also get the new handler.
            return _handlers;
        }
    }
}
