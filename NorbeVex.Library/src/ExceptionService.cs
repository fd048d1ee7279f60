/*
 * Offers exception handling as static calls by forwarding them to one exception service instance
 * that the service locator supplies. The instance is resolved once, when the type is first used.
 * Every property get and set reads or writes that instance's formatter and hooks, so a value set
 * here is shared by all callers in the application domain.
 */
using System;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library;
using System.Collections.Generic;

namespace NorbeVex.Library
{
    public static class ExceptionService
    {
        /// <summary>
        /// Assigned only by the static constructor and read by every forwarding member.
        /// </summary>
        static Exceptions.ICelloExceptionService _exceptionService;

        static ExceptionService()
        {
            // If this resolve throws, the runtime raises TypeInitializationException, and every
            // later use of the type in this application domain fails the same way.
            _exceptionService = ServiceLocator.Resolve<Exceptions.ICelloExceptionService>();
        }

        public static Func<Exception, string> ExceptionFormatter
        {
            get
            {
                return _exceptionService.ExceptionFormatter;
            }
            set
            {
                _exceptionService.ExceptionFormatter = value;
            }
        }

        /// <summary>
        /// The hook is stored on the resolved service, so assigning it replaces any hook that
        /// another caller set earlier.
        /// </summary>
        public static Action<Exception> PreHandleException
        {
            get
            {
                return _exceptionService.PreHandleException;
            }
            set
            {
                _exceptionService.PreHandleException = value;
            }
        }

        public static Action<Exception> PostHandleException
        {
            get
            {
                return _exceptionService.PostHandleException;
            }
            set
            {
                _exceptionService.PostHandleException = value;
            }
        }

        public static bool HandleException(Exception exception)
        {
            return _exceptionService.HandleException(exception);
        }

        public static bool HandleException(Exception exception, string policyName)
        {
            return _exceptionService.HandleException(exception, policyName);
        }

        /// <summary>
        /// Overload resolution picks this overload whenever the argument's compile-time type is
        /// BaseException or derives from it, so the declared type decides which overload runs.
        /// </summary>
        public static bool HandleException(BaseException exception, string policyName)
        {
            return _exceptionService.HandleException(exception, policyName);
        }

        public static Dictionary<Type, ExceptionDetails[]> GetExceptions(string policyName)
        {
            return null;
        }

        public static List<string> GetTraceEventType()
        {
            return _exceptionService.GetTraceEventType();
        }
    }
}
