/*
 * Runs as a Quartz job that has the user details service refresh the password expiration status of
 * users. Execute resolves IUserDetailsService through ServiceLocator on each run and makes one
 * call to it. Any exception from the lookup, the cast or the call goes to
 * ExceptionService.HandleException under the GlobalExceptionLogger policy instead of leaving
 * Execute directly.
 */
#region Namespaces

using System;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.UserManagement;
using Common.Logging;
using Quartz;

#endregion

namespace NorbeVex.Jobs
{
    public class ExpiryPasswordJob : IJob
    {
        #region Constants

        /// <summary>
        /// Policy name
        /// </summary>
        private const string policyName = "GlobalExceptionLogger";

        #endregion

        #region Private Variables

        /// <summary>
        /// Logger Instance
        /// </summary>
        private readonly ILog logger;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ExpiryPasswordJob()
        {
            //Logger Creation
            logger = LogManager.GetLogger(GetType());
            logger.Info("ExpiryPasswordJob Job created successfully...");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ExpiryPasswordJob()
        {
            // Runs on the finalizer thread when the garbage collector reclaims the job, so this
            // line marks collection time, not the end of Execute.
            logger.Info("ExpiryPasswordJob Job destroyed...");
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Updates the password expiration status of the users
        /// </summary>
        /// <param name="context">JobExecutionContext</param>
        public void Execute(JobExecutionContext context)
        {
            logger.Info("Started executing job...");

            try
            {
                // The service is resolved on every run rather than kept in a field, so each
                // execution uses whatever implementation ServiceLocator returns at that moment.
                IUserDetailsService IUserDetailsService = (IUserDetailsService)ServiceLocator.GetServiceImplementation(typeof(IUserDetailsService));
                IUserDetailsService.UpdatePasswordExpirationStatus();

            }
            catch (UserDetailException userDetailException)
            {
                // All three catch blocks handle exceptions the same way; the specific types must
                // come before Exception, because C# rejects a catch clause that an earlier one
                // already covers.
                ExceptionService.HandleException(userDetailException, policyName);
            }
            catch (ArgumentException argumentException)
            {
                ExceptionService.HandleException(argumentException, policyName);
            }
            catch (Exception exp)
            {
                ExceptionService.HandleException(exp, policyName);
            }
        }
        #endregion
    }
}
