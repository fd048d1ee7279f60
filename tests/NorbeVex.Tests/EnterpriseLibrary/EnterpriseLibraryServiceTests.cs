using System;
using System.Diagnostics;
using System.IO;
using NorbeVex.Library;
using NorbeVex.Library.Exceptions;
using Xunit;

namespace NorbeVex.Tests.EnterpriseLibrary
{
    /// <summary>
    /// The library's exception and log services through the Enterprise Library stand-ins, as the
    /// test project's App.config sets up the policies, severities, categories and listeners.
    /// </summary>
    public class EnterpriseLibraryServiceTests
    {
        private static string Log(string file)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        private static BaseException Failure(string message, ExceptionSeverity severity)
        {
            return new BaseException(message)
            {
                ExceptionDetails = new ExceptionDetails { ExceptionCode = "E42", Origin = "Tests", ExceptionSource = "Library", Severity = severity }
            };
        }

        [Fact]
        public void PolicyRunsTheHandlersOfTheExceptionTypeAndAnswersByItsPostHandlingAction()
        {
            var service = new EnterpriseLibraryExceptionService();
            string plain = "plain failure " + Guid.NewGuid();
            string known = "known failure " + Guid.NewGuid();

            // System.Exception entry: NotifyRethrow, logged with the block's text formatter.
            Assert.True(service.HandleException(new InvalidOperationException(plain), "GlobalExceptionLogger"));
            // BaseException entry: None, logged with the library's ExceptionTextFormatter.
            Assert.False(service.HandleException((Exception)Failure(known, ExceptionSeverity.LOW), "GlobalExceptionLogger"));
            // An unknown policy is reported as not handled instead of thrown.
            Assert.False(service.HandleException(new InvalidOperationException(), "NoSuchPolicy"));

            string log = Log("entlib-exceptions.log");
            Assert.Contains("Message : " + plain, log);
            Assert.Contains("Code - E42", log);
            Assert.Contains(known, log);
        }

        [Fact]
        public void SeverityPicksThePolicyFromTheExceptionSeveritySection()
        {
            var service = new EnterpriseLibraryExceptionService();

            // FATAL maps to FatalExceptionLogger (NotifyRethrow); the default policy would answer None.
            Assert.True(service.HandleException(Failure("fatal failure", ExceptionSeverity.FATAL), null));
        }

        [Fact]
        public void LogServiceWritesThroughTheListenersOfTheCategory()
        {
            var service = new CelloLogService();
            string routed = "routed " + Guid.NewGuid();
            string unrouted = "unrouted " + Guid.NewGuid();

            service.Write("EntLibTests", routed, TraceEventType.Warning);
            service.Write("NoSuchCategory", unrouted, TraceEventType.Information);

            Assert.Contains("EntLibTests Warning: 0 : ", Log("entlib-tests.log"));
            Assert.Contains(routed, Log("entlib-tests.log"));
            Assert.DoesNotContain(unrouted, Log("entlib-tests.log"));
            Assert.Contains(unrouted, Log("entlib-general.log"));
        }
    }
}
