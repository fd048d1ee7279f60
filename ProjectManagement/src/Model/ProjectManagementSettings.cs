using System;
using System.Configuration;

namespace ProjectManagement.Model {
    /// <summary>
    /// Project Management Settings
    /// </summary>
    public static class ProjectManagementSettings
    {
        #region Private Fields
        
        /// <summary>
        /// Permission checks are on by default.
        /// </summary>
        private static bool useUserEntityPermission;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Static Constructor
        /// </summary>
        static ProjectManagementSettings()
        {
            //Read the config values
            useUserEntityPermission = true;
            
            // When the setting is missing or empty, the default of true is kept.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["UseUserEntityPermission"]))
            {
                // TryParse writes false to the out field when it fails, so the value has to be
                // reset to true afterwards.
                if (!Boolean.TryParse(ConfigurationManager.AppSettings["UseUserEntityPermission"], out useUserEntityPermission))
                {
                    useUserEntityPermission = true;
                }
            }
        }
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether user entity permission should be used or not
        /// </summary>
        public static bool UseUserEntityPermission
        {
            get
            {
                return useUserEntityPermission;
            }
        }
        
        #endregion
    }
}
