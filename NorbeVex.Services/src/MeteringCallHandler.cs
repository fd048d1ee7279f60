/*
 * Meters calls intercepted by the Unity pipeline. Before the target method runs, Invoke looks up
 * metering details for the called interface method and adds or subtracts one unit of the current
 * tenant's usage. A limit failure ends the call with an exception return, and in every other case
 * control passes on to the next handler.
 */
using System;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.UserManagement;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace NorbeVex.Services
{
    public class MeteringCallHandler : ICallHandler
    {
        /// <summary>
        /// Resolved once, when the class is first used, and shared by every handler instance.
        /// </summary>
        private static IMeteringService meteringService = ServiceLocator.Resolve<IMeteringService>();

        #region ICallHandler Members

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            Type invocationType = input.MethodBase.DeclaringType;
            string invocationName = input.MethodBase.Name;
            // Details are keyed by interface name, so a call on a concrete class is mapped to the
            // interface that declares the method.
            MeteringDetail meteringDetails = BLMeteringManager.GetMeteringDetails((invocationType.IsInterface ? invocationType.FullName : ReflectionHelper.GetInterfaceName(invocationType, invocationName, null)), invocationName);

            if (meteringDetails != null && !string.IsNullOrEmpty(meteringDetails.UsageCode))
            {
                try
                {
                    // Modes other than Consume and Release leave the meter unchanged. The meter is
                    // changed before the target method runs.
                    switch (meteringDetails.UsageMode)
                    {
                        case UsageMode.Consume:
                            meteringService.IncrementMeterUsage(UserIdentity.TenantID, meteringDetails.UsageCode, 1);
                            break;

                        case UsageMode.Release:
                            meteringService.DecrementMeterUsage(UserIdentity.TenantID, meteringDetails.UsageCode, 1);
                            break;
                    }
                }
                catch (LicenseLimitException licenseLimitexp)
                {
                    // The target method is not invoked, and the caller receives the limit
                    // exception.
                    return input.CreateExceptionMethodReturn(licenseLimitexp);
                }
            }
            return getNext()(input, getNext);

        }

        public int Order { get; set; }
        #endregion
    }
}
