/*
 * Exercises the auth server client's static helpers against a local HTTP server and a log4net
 * memory appender. RestClientFactory sends GET, POST, PUT and DELETE and parses the JSON replies;
 * a failed status is returned rather than thrown, and a static hook can rewrite content before
 * parsing. LogFactory caches loggers by name without regard to case and maps categories to log4net
 * levels. The extension methods convert epoch seconds, turn null into a Guid, and compare text
 * ignoring case.
 */
namespace NorbeVex.Tests.AuthServerClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using log4net.Appender;
    using log4net.Core;
    using NorbeVex.AuthServer.Client;
    using NorbeVex.AuthServer.Client.Ancilliary;
    using NorbeVex.AuthServer.Client.Extensions;
    using NorbeVex.AuthServer.Client.Factories.Logging;
    using NorbeVex.AuthServer.Client.Factories.RestClients;
    using NorbeVex.Tests.RestApiSDK;
    using Xunit;

    public class AuthServerClientTests
    {
        [Fact]
        public void RestClientFactorySendsEachMethodAndParsesWithoutThrowingOnFailure()
        {
            using (var server = new TinyHttpServer())
            {
                // The /fail path gets 500 with an empty body, GET gets {"n":1}, and any other
                // method gets ["METHOD", body]; for example, POST with body 5 gives ["POST",5],
                // and a body-less DELETE gives ["DELETE",0].
                server.Reply = r => r.Url.EndsWith("/fail") ? Tuple.Create(500, "") : Tuple.Create(200, r.Method == "GET" ? "{\"n\":1}" : "[\"" + r.Method + "\"," + (r.Body.Length > 0 ? r.Body : "0") + "]");

                Assert.Equal(1, RestClientFactory.GetParsedResponseAsync<Dictionary<string, int>>(server.BaseUrl + "get").Result["n"]);
                // JSON integers come back as long inside object[], hence 5L.
                Assert.Equal(new object[] { "POST", 5L }, RestClientFactory.PostAndParseResponseAsync<object[]>(server.BaseUrl + "post", new StringContent("5")).Result);
                Assert.Equal(new object[] { "PUT", 6L }, RestClientFactory.PutAndParseResponseAsync<object[]>(server.BaseUrl + "put", new StringContent("6")).Result);
                Assert.Equal(new object[] { "DELETE", 0L }, RestClientFactory.DeleteAndParseResponseAsync<object[]>(server.BaseUrl + "delete").Result);

                // A failed status is returned, not thrown; its empty body parses to default.
                Assert.Equal(500, (int)RestClientFactory.GetAsync(server.BaseUrl + "fail").Result.StatusCode);
                Assert.Null(RestClientFactory.GetParsedResponseAsync<Dictionary<string, int>>(server.BaseUrl + "fail").Result);

                // The hook is static and shared, so it is saved and then restored in finally for
                // other callers; the new hook rewrites only /get replies.
                var hook = RestClientFactory.OnBeforeResponseParse;
                try
                {
                    RestClientFactory.OnBeforeResponseParse = (uri, content) => uri.EndsWith("/get") ? "{\"n\":2}" : content;
                    Assert.Equal(2, RestClientFactory.GetParsedResponseAsync<Dictionary<string, int>>(server.BaseUrl + "get").Result["n"]);
                }
                finally
                {
                    RestClientFactory.OnBeforeResponseParse = hook;
                }
            }
        }

        [Fact]
        public void LogFactoryCachesLoggersIgnoringCaseAndLogsAtTheCategorysLevel()
        {
            var memory = new MemoryAppender();
            // The appender is attached to the repository of LogFactory's assembly, where its
            // loggers live.
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(LogFactory).Assembly), memory);

            Assert.Same(LogFactory.GetLogger("AuthTests"), LogFactory.GetLogger("authtests"));

            LogFactory.Log("AuthTests", "w", LogCategory.Warning);
            LogFactory.Log("AuthTests", "f", LogCategory.Fatal);
            // With no category given, the message is logged at ERROR.
            LogFactory.Log("AuthTests", "e");

            var levels = memory.GetEvents().Where(e => e.LoggerName == "AuthTests").Select(e => e.RenderedMessage + ":" + e.Level.Name).ToArray();
            Assert.Equal(new[] { "w:WARN", "f:FATAL", "e:ERROR" }, levels);
        }

        [Fact]
        public void ExtensionsConvertEpochSecondsGuidsAndCompareText()
        {
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), DateTimeExtensions.GetDateTimeFromEpochTimestamp(86400));
            // The 900 ms are dropped, so the timestamp is still 86400 seconds.
            Assert.Equal(86400, new DateTime(1970, 1, 2, 0, 0, 0, 900, DateTimeKind.Utc).GetEpochTimestamp());
            Assert.Equal(DateTime.MinValue, 0L.GetLocalDateTimeFromTicks());
            // Despite its name, this treats 86400 as epoch seconds, giving one day after the epoch
            // once converted back to UTC; 0 gives DateTime.MinValue.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), 86400L.GetLocalDateTimeFromTicks().ToUniversalTime());

            Assert.Equal(Guid.Empty, ((string)null).ToGuid());
            Assert.True("ABC".EqualsIgnoreCase("abc"));
            Assert.False("ABC".EqualsIgnoreCase(null));
            // An empty left side throws, while a null right side only gives false.
            Assert.Throws<ArgumentException>(() => "".EqualsIgnoreCase("abc"));
        }
    }
}
