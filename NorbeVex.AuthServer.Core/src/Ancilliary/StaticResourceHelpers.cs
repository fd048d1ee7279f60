/*
 * Loads page templates from files under the site's ~/Resources folder and keeps each file's text
 * in a static property. Type initialization first reads the placeholder settings and maps
 * basePath. The static constructor then calls Init, which reads each page's relative location from
 * app settings, joins it to basePath and reads the whole file. Flush sets the cached texts to null
 * and Init reloads them. The placeholder fields and lists hold token strings such as {{message}}.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using Microsoft.Owin.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    public static class StaticResourceHelpers
    {
        /// <summary>
        /// Placeholder values come from app settings read once at type initialization; a setting
        /// changed later is not seen unless these public fields are reassigned.
        /// </summary>
        public static string ConsentPlaceholder = AppSettingHelpers.GetValue<string>("ConsentPlaceHolder");
        public static string LoginPlaceholder = AppSettingHelpers.GetValue<string>("LoginPlaceHolder");
        public static string FirsttimeUserPlaceholder = AppSettingHelpers.GetValue<string>("FirsttimeUserPlaceHolder");
        public static string PasswordChangePlaceholder = AppSettingHelpers.GetValue<string>("PasswordChangePlaceHolder");
        public static string RegistrationPlaceholder = AppSettingHelpers.GetValue<string>("RegistrationPlaceHolder");
        public static string ChangePasswordPlaceholder = AppSettingHelpers.GetValue<string>("ChangePasswordPlaceHolder");
        public static string CompanyCodeResultPlaceholder = AppSettingHelpers.GetValue<string>("CompanyCodeResultPlaceholder");
        public static string RegistrationSuccessPlaceholder = AppSettingHelpers.GetValue<string>("RegistrationSuccessPlaceholder");
        
        /// <summary>
        /// Both token lists are public and mutable, so an Add or Remove anywhere changes them for
        /// every caller.
        /// </summary>
        public static List<string> FormPostPlaceholders = new List<string>()
        {
            "{{postbackUrl}}",
            "{{message}}"
        };
        public static List<string> errorPlaceholders = new List<string>()
        {
            "{{errorcode}}",
            "{{message}}",
            "{{stringwithstacktrace}}"
        };

        /// <summary>
        /// Static field initializers all run before the static constructor body, so basePath is
        /// already mapped when Init first uses it.
        /// </summary>
        private static string basePath = HostingEnvironment.MapPath("~/Resources");

        #region FieldsAndProperties

        private static string _loginContent = null;
        /// <summary>
        /// ConsentResource is backed by _resourceContent. Each property is a plain get/set over its
        /// field, so Init, which writes the fields directly, and callers, which read the
        /// properties, see the same value.
        /// </summary>
        internal static string ConsentResource { get { return _resourceContent; } set { _resourceContent = value; } }
        internal static string LoginResource { get { return _loginContent; } set { _loginContent = value; } }
        internal static string LogoutResource { get { return _logoutContent; } set { _logoutContent = value; } }
        internal static string ErrorResource { get { return _errorContent; } set { _errorContent = value; } }
        internal static string FirstTimeResource { get { return _firsttimeUserContent; } set { _firsttimeUserContent = value; } }
        internal static string RegistrationResource { get { return _registrationContent; } set { _registrationContent = value; } }
        internal static string PasswordChangeResource { get { return _pwdChangeContent; } set { _pwdChangeContent = value; } }
        internal static string FormPostResource { get { return _formpostContent; } set { _formpostContent = value; } }
        internal static string ChangePasswordResource { get { return _changePasswordContent; } set { _changePasswordContent = value; } }
        internal static string CompanyCodeResultResource { get { return _companyCodeContent; } set { _companyCodeContent = value; } }
        internal static string RegistrationSuccessResource { get { return _registrationsuccesscontent; } set { _registrationsuccesscontent = value; } }

        private static string _resourceContent = null;
        private static string _consentFileLocation = null;
        private static string _loginFileLocation = null;
        private static string _logoutContent = null;
        private static string _logoutFileLocation = null;
        private static string _errorContent = null;
        private static string _errorFileLocation = null;
        private static string _firsttimeUserFileLocation = null;
        private static string _firsttimeUserContent = null;
        private static string _pwdChangeFileLocation = null;
        private static string _pwdChangeContent = null;
        private static string _registrationContent = null;
        private static string _registrationFileLocation = null;
        private static string _formpostContent = null;
        private static string _formPostLocation = null;
        private static string _changePasswordPageLocation = null;
        private static string _changePasswordContent = null;
        private static string _companyCodeContent = null;
        private static string _companyCodeLocation = null;
        private static string _registrationsuccesscontent = null;
        private static string _registrationsuccesslocation = null;

        #endregion

        /// <summary>
        /// Sets the cached page texts to null without re-reading anything; callers get null until
        /// Init runs again.
        /// </summary>
        public static void Flush()
        {
            ConsentResource = null;
            LoginResource = null;
            LogoutResource = null;
            ErrorResource = null;
            FirstTimeResource = null;
            PasswordChangeResource = null;
            RegistrationResource = null;
            FormPostResource = null;
            ChangePasswordResource = null;
            CompanyCodeResultResource = null;
        }
        
        /// <summary>
        /// Any exception from Init here, such as a missing file, surfaces as a
        /// TypeInitializationException and leaves the type unusable for the rest of the app domain.
        /// </summary>
        static StaticResourceHelpers()
        {
            Init();
        }

        /// <summary>
        /// This method would mostly be called at the start of the app to initialize all the static
        /// resources without calling them
        /// </summary>
        public static void Init()
        {           
            #region Usage

            // Each block repeats three steps: read the relative path setting, combine it with
            // basePath, and read the file into the content field. Path.Combine throws if the
            // setting is null and returns the setting unchanged if it is an absolute path. For
            // example, a value of page.html yields basePath\page.html.
            _consentFileLocation = AppSettingHelpers.GetValue<string>("ConsentViewPageLocation");
            var finalPath = System.IO.Path.Combine(basePath, _consentFileLocation);
            PhysicalIOReadOut(finalPath, out _resourceContent);

            _loginFileLocation = AppSettingHelpers.GetValue<string>("LoginViewPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _loginFileLocation);
            PhysicalIOReadOut(finalPath, out _loginContent);

            _logoutFileLocation = AppSettingHelpers.GetValue<string>("LogoutViewPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _logoutFileLocation);
            PhysicalIOReadOut(finalPath, out _logoutContent);


            _errorFileLocation = AppSettingHelpers.GetValue<string>("ErrorViewPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _errorFileLocation);
            PhysicalIOReadOut(finalPath, out _errorContent);

            _firsttimeUserFileLocation = AppSettingHelpers.GetValue<string>("FirsttimeUserPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _firsttimeUserFileLocation);
            PhysicalIOReadOut(finalPath, out _firsttimeUserContent);

            _pwdChangeFileLocation = AppSettingHelpers.GetValue<string>("PasswordChangePageLocation");
            finalPath = System.IO.Path.Combine(basePath, _pwdChangeFileLocation);
            PhysicalIOReadOut(finalPath, out _pwdChangeContent);
            
            _registrationFileLocation = AppSettingHelpers.GetValue<string>("RegistrationPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _registrationFileLocation);
            PhysicalIOReadOut(finalPath, out _registrationContent);

            _formPostLocation = AppSettingHelpers.GetValue<string>("FormPostPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _formPostLocation);
            PhysicalIOReadOut(finalPath, out _formpostContent);

            _changePasswordPageLocation = AppSettingHelpers.GetValue<string>("ChangePasswordPageLocation");
            finalPath = System.IO.Path.Combine(basePath, _changePasswordPageLocation);
            PhysicalIOReadOut(finalPath, out _changePasswordContent);

            _companyCodeLocation = AppSettingHelpers.GetValue<string>("CompanyCodeResultLocation");
            finalPath = System.IO.Path.Combine(basePath, _companyCodeLocation);
            PhysicalIOReadOut(finalPath, out _companyCodeContent);

            _registrationsuccesslocation = AppSettingHelpers.GetValue<string>("RegistrationSuccessLocation");
            finalPath = System.IO.Path.Combine(basePath, _registrationsuccesslocation);
            PhysicalIOReadOut(finalPath, out _registrationsuccesscontent);

            #endregion
        }

        #region Framework

        /// <summary>
        /// Picks a culture-specific copy of fileName when one exists. With fileName login.html and
        /// localeName fr, it looks for targetPath\login.fr.html and falls back to
        /// targetPath\login.html; hasLocalVersion reports which one was read. Replace changes every
        /// .html in the name, and a name without .html makes both paths identical.
        /// </summary>
        private static void PhysicalIOReadOutLocale(string fileName, string targetPath, string localeName, out string _resourceContent, out bool hasLocalVersion)
        {

            FileStream fs = null;
            // Assigned before the try, and _resourceContent is set at the top of the try, so both
            // out values are defined on every normal return.
            hasLocalVersion = false;

            try
            {
                _resourceContent = null;

                // look for the file with the name of the whatever.{{locale}}.html 
                // if not found, then use whatever.html if it exists
                string localFilePath = System.IO.Path.Combine(targetPath, fileName.Replace(".html", "." + localeName + ".html"));

                // File.Exists also gives false for invalid paths or denied access, so those cases
                // fall back to the plain file too.
                hasLocalVersion = File.Exists(localFilePath);
                targetPath = hasLocalVersion ? localFilePath : System.IO.Path.Combine(targetPath, fileName);

                // If the fallback file is also absent this throws FileNotFoundException; the
                // finally block still runs before the exception leaves.
                fs = new FileStream(targetPath, FileMode.Open, FileAccess.Read);

                using (StreamReader streamReader = new StreamReader(fs))
                {
                    _resourceContent = streamReader.ReadToEnd();
                }
            }
            finally
            {
                // StreamReader has already disposed fs when its using block ended; disposing a
                // stream again is allowed, and this also covers a failure between opening the
                // stream and building the reader.
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the whole file at targetPath as text, with StreamReader's default UTF-8 and
        /// byte-order-mark detection. The out parameter shadows the static field _resourceContent,
        /// so every write here goes to the caller's argument.
        /// </summary>
        private static void PhysicalIOReadOut(string targetPath, out string _resourceContent)
        {

            FileStream fs = null;

            try
            {
                // An out argument is written through to the caller's variable at once, so this
                // null lands in the target field even if the open below then throws.
                _resourceContent = null;
                fs = new FileStream(targetPath, FileMode.Open, FileAccess.Read);

                using (StreamReader streamReader = new StreamReader(fs))
                {

                    _resourceContent = streamReader.ReadToEnd();
                }
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        #endregion
    }
}
