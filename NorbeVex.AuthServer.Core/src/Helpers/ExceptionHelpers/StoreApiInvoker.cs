/*
 * Runs a data-store delegate against the DalInput property and hands database failures to an error
 * handler. Each of the three entry points catches SqlException, DbUpdateException,
 * DbEntityValidationException and DbException. It then passes the failure and an EntityAction to
 * ProvisionHandler and returns default(U). Other exception types propagate unchanged. Set
 * DalInput, and optionally ExceptionHandler, before calling.
 */
using System;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Helpers.ExceptionHelpers
{
    using System.Diagnostics;

    using NorbeVex.AuthServer.Core.Models.Enumerations;

    [DebuggerStepThrough]
    public class StoreApiInvoker<T, U>
    {
        public T DalInput { get; set; }

        /// <summary>
        /// Used when a call passes no handler of its own; if both are null, the database exception
        /// is thrown again.
        /// </summary>
        public Action<EntityAction, Exception> ExceptionHandler { get; set; }

        /// <summary>
        /// This method invokes the provided data store function 
        /// with the DalInput as an async method
        /// </summary>
        public async Task<U> InvokeAsync(
            Func<T, Task<U>> dataStoreFunction,
            Action<EntityAction, Exception> exceptionHandler = null,
            EntityAction operationType = EntityAction.Read)
        {
            try
            {
                var result = await dataStoreFunction.Invoke(this.DalInput);
                return result;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // SqlException derives from DbException, so its clause must come before the
                // DbException one; the compiler rejects the reverse order.
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Common.DbException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }

            // Reached only after a handled failure; default(U) is null for a reference type or 0
            // for int, so a default result can mean either a real value or a failure.
            return default(U);
        }

        /// <summary>
        /// This method invokes the provided data store function 
        /// with the DalInput synchronously
        /// </summary>
        public U Invoke(
            Func<T, U> dataStoreFunction,
            Action<EntityAction, Exception> exceptionHandler = null,
            EntityAction operationType = EntityAction.Read)
        {
            try
            {
                return dataStoreFunction.Invoke(this.DalInput);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Common.DbException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }

            return default(U);
        }

        /// <summary>
        /// Wraps a delegate that returns nothing and takes a second argument; the result is
        /// default(U) both on success and after a handled failure.
        /// </summary>
        public U Invoke<V>(Action<T, V> dataStoreFunction, V secondaryInput,
            Action<EntityAction, Exception> exceptionHandler = null,
            EntityAction operationType = EntityAction.Read)
        {
            try
            {
                dataStoreFunction.Invoke(this.DalInput, secondaryInput);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }
            catch (System.Data.Common.DbException ex)
            {
                this.ProvisionHandler(exceptionHandler, operationType, ex);
            }

            return default(U);
        }

        /// <summary>
        /// The per-call handler takes precedence over the ExceptionHandler property, and only one
        /// of them is invoked; operationType is used only to pass on to that handler and defaults
        /// to Read.
        /// </summary>
        private void ProvisionHandler(Action<EntityAction, Exception> exceptionHandler, EntityAction operationType, Exception ex)
        {
            if (exceptionHandler == null && this.ExceptionHandler == null)
            {
                // Throwing from here makes the exception's stack trace start at this method rather
                // than inside the delegate.
                throw ex;
            }

            if (exceptionHandler != null)
            {
                exceptionHandler.Invoke(operationType, ex);
            }
            else if (this.ExceptionHandler != null)
            {
                this.ExceptionHandler.Invoke(operationType, ex);
            }
        }
    }
}
