using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel.Dispatcher;

namespace NorbeVex.Services.WCF
{
    /// <summary>
    /// NorbeVex Custom Invoker for wcfclient to check tenant id in service parameters where ever applicable.
    /// </summary>
    public class TenantIdParameterValidator : IOperationInvoker
    {
        private IOperationInvoker defaultInvoker;

        public TenantIdParameterValidator(IOperationInvoker defaultInvoker)
        {
            this.defaultInvoker = defaultInvoker;
        }

        #region IOperationInvoker Members

        public object[] AllocateInputs()
        {
            return defaultInvoker.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            // Permission lookups go by contract name and method name, so both are resolved before
            // any check.
            Type serviceContractType = instance.GetType();
            // Null arguments are dropped, so this array can be shorter than the parameter list.
            var inputTypes = (inputs != null) ? (from x in inputs
                                                where x != null
                                                select x.GetType()).ToArray() : null;

            // The method name is read through reflection from the wrapped invoker, because
            // IOperationInvoker does not expose it.
            string methodName = ReflectionHelper.GetPropertyValue(defaultInvoker, "MethodName") as string;
            // The instance is normally the service implementation class. The contract interface is
            // found from the method name and argument types, because the permission configuration
            // is keyed by contract name.
            string serviceName = (serviceContractType.IsInterface) ? serviceContractType.FullName : ReflectionHelper.GetInterfaceName(serviceContractType, methodName, inputTypes);
            // Operations with no permission mapping skip both checks and run unvalidated.
            bool isPermissionMapped = BLSecurityManager.IsConfigured(serviceName, methodName);

            if (isPermissionMapped)
            {
                //validation step 1 - validate proper parameters used in service methods
                ValidateOperationParams(serviceName, methodName, inputs);
            }

            // Arguments are checked before this call, so a denied argument throws before the
            // operation runs. The result is checked only after the operation has completed.
            object result = defaultInvoker.Invoke(instance, inputs, out outputs);

            if (isPermissionMapped)
            {
                //validation step 2 - validate result object
                ValidateObjectTenantValue(result, methodName, serviceName, string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Validates the operation params.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="inputs">The inputs.</param>
        /// <exception cref="System.UnauthorizedAccessException"></exception>
        private void ValidateOperationParams(string serviceName, string methodName, object[] inputs)
        {
            //nothing to validate
            if (inputs == null || inputs.Length == 0)
                return;

            // The MethodInfo is read the same way as the method name, through reflection on the
            // wrapped invoker.
            MethodInfo methodInfo = ReflectionHelper.GetPropertyValue(defaultInvoker, "Method") as MethodInfo;
            var parameters = methodInfo.GetParameters();

            //nothing to validate
            if (parameters == null || parameters.Length == 0)
                return;

            int inputIndex = 0;
            foreach (var param in parameters)
            {
                //out parameters are not part of the inputs array
                if (param.IsOut && !param.IsIn)
                    continue;

                // The index advances only for parameters that appear in inputs. For (a, out b, c),
                // a is inputs[0] and c is inputs[1].
                ValidateObjectTenantValue(inputs[inputIndex++], methodName, serviceName, param.Name);
            }
        }

        /// <summary>
        /// Validates the result object tenant value.
        /// </summary>
        /// <param name="inputObject">The input object.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <returns></returns>
        /// <exception cref="System.UnauthorizedAccessException"></exception>
        private static bool ValidateObjectTenantValue(object inputObject, string methodName, string serviceName, string paramName)
        {
            // Each top-level argument or result starts with a fresh visited list.
            return ValidateObjectTenantValue(inputObject, methodName, serviceName, paramName, new List<object>());
        }

        /// <summary>
        /// Returns true only when this object's own tenant value was found and permitted. A denied
        /// value throws UnauthorizedAccessException.
        /// </summary>
        private static bool ValidateObjectTenantValue(object inputObject, string methodName, string serviceName, string paramName, List<object> visited)
        {
            //skip if not an object
            if (inputObject == null || (!(inputObject is ICollection) && !(inputObject is string) && inputObject is IEnumerable))
                return false;

            if (!(inputObject is string) && !inputObject.GetType().IsValueType)
            {
                // The visited list stops cycles in the object graph. Strings and value types are
                // left out, since a boxed value never reference-equals an earlier box.
                if (visited.Any(x => ReferenceEquals(x, inputObject)))
                    return false;
                visited.Add(inputObject);
            }

            //validate each item of a collection
            if (inputObject is ICollection)
            {
                foreach (object item in (ICollection)inputObject)
                {
                    //primitive items (e.g. the bytes of a byte[]) carry no tenant value
                    if (item != null && !item.GetType().IsPrimitive)
                        ValidateObjectTenantValue(item, methodName, serviceName, string.Empty, visited);
                }
                // A collection reports false even when an item was validated.
                return false;
            }

            string tenantValue = null;
            var inputType = inputObject.GetType();

            //get tenant value directly
            if (!ReflectionHelper.IsFrameWorkType(inputType))
            {
                // A non-framework object is checked through its own tenant id property.
                tenantValue = ReflectionHelper.GetTenantIdPropertyValue(inputObject);
            }
            //framework type e.g String is passed as parameter
            else if (!string.IsNullOrEmpty(paramName) && ReflectionHelper.TenantIdParamNames.Contains(paramName.ToUpperInvariant()))
            {
                tenantValue = inputObject.ToString();
            }

            if (!string.IsNullOrEmpty(tenantValue))
            {
                //build security principal object and validate against 'tenant value'
                IPrincipal principal = new CelloSecurityScannerPrincipal(UserIdentity.Name, UserIdentity.TenantID, tenantValue);

                if (!BLSecurityManager.CheckPermission(serviceName, methodName, principal))
                {
                    throw new System.UnauthorizedAccessException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Your are not authorized to call this service operation {0}.{1}", serviceName, methodName));
                }

                //no need to check further
                return true;
            }
            else
            {
                //non tenant entity - loop thru complex properties to find tenant id value
                foreach (PropertyInfo property in inputType.GetProperties().Where(x => !ReflectionHelper.IsFrameWorkType(x.PropertyType)))
                {
                    ValidateObjectTenantValue(property.GetValue(inputObject, null), methodName, serviceName, string.Empty, visited);
                }
            }

            return false;
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return defaultInvoker.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return defaultInvoker.InvokeEnd(instance, out outputs, result);
        }

        public bool IsSynchronous
        {
            get
            {
                return defaultInvoker.IsSynchronous;
            }
        }

        #endregion
    }
}
