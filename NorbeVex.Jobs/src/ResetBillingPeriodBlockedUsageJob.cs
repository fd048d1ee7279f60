/*
 * Clears the billing-period blocked usage amount for the tenant named by the event it is given.
 * Execute resolves ILicenseService through ServiceLocator and passes eventParameter.TenantId to
 * ResetBillingPeriodBlockedUsageAmount. Exceptions go to ExceptionService under the
 * GlobalExceptionLogger policy, and a completion message is logged afterwards.
 */
#region Namespaces

using System;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Library;
using Common.Logging;
using NorbeVex.ServiceContracts.LicenseManagement;

#endregion

namespace NorbeVex.Jobs
{
    public class ResetBillingPeriodBlockedUsageJob : IJob
    {
        #region Constants

        private const string policyName = "GlobalExceptionLogger";

        #endregion

        #region Private Variables

        private readonly ILog logger;

        #endregion

        #region Constructors
        public ResetBillingPeriodBlockedUsageJob()
        {
            //Logger Creation
            logger = LogManager.GetLogger(GetType());
            logger.Info("Reset Billing Period Blocked Usage Job created successfully...");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ResetBillingPeriodBlockedUsageJob()
        {
            // A finalizer still runs on an object whose constructor threw, for example if
            // GetLogger failed, so logger may be null here.
            if (logger != null)
            {
                logger.Info("Reset Billing Period Blocked Usage Job destroyed...");
            }
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Job Execution method
        /// </summary>
        /// <param name="eventParameter">Event</param>
        public void Execute(Event eventParameter)
        {
            logger.Info("Started executing job...");

            try
            {
                ILicenseService ILicenseService =(ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService));
                // A null eventParameter throws NullReferenceException here, which the general
                // catch below handles.
                ILicenseService.ResetBillingPeriodBlockedUsageAmount(eventParameter.TenantId);

            }
            catch (LicenseException licenseException)
            {
                ExceptionService.HandleException(licenseException, policyName);
            }
            catch (Exception exp)
            {
                ExceptionService.HandleException(exp, policyName);
            }
            // This sits after the try/catch, so it is written once the handler returns, whether or
            // not an exception occurred.
            logger.Info("Job Executed Successful...");
        }
        #endregion
    }
}
