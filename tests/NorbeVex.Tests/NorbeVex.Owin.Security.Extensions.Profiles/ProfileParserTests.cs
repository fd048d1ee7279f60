/*
 * Tests two profile parsers that turn a JSON profile string into a user object. The directory
 * parser is checked for its field mapping and for how it picks an e-mail: mail first, then the
 * first entry of otherMails, then userPrincipalName, with none for the principal name ANN\lee.
 * Unreadable or empty input gives null, and for the directory parser's "not json" case the
 * capturing logger must hold an Error entry. The network parser maps its own field names onto the
 * same user shape.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Owin.Logging;
using NorbeVex.Owin.Security.Extensions.Profiles;
using Xunit;

namespace NorbeVex.Tests.OwinSecurity
{
    public class ProfileParserTests
    {
        /// <summary>
        /// Keeps only the event type of each write. Returning true also answers the enabled check,
        /// so every level is logged. Take blocks until an entry exists, so a missing log write
        /// would hang the test rather than fail it.
        /// </summary>
        private sealed class Logger : ILogger
        {
            public readonly BlockingCollection<TraceEventType> Entries = new BlockingCollection<TraceEventType>();

            public bool WriteCore(TraceEventType eventType, int eventId, object state, Exception exception, Func<object, Exception, string> formatter)
            {
                Entries.Add(eventType);
                return true;
            }
        }

        [Fact]
        public void DirectoryProfileTakesMailThenOtherMailsThenPrincipalName()
        {
            var parser = new AzureActiveDirectoryProfileParser(new Logger());

            var user = parser.ParseFullProfile("{\"objectId\":\"o-1\",\"displayName\":\"Ann Lee\",\"givenName\":\"Ann\",\"surname\":\"Lee\",\"mail\":\"ann@contoso.com\",\"otherMails\":[\"a@x.com\"],\"userPrincipalName\":\"ann.lee@contoso.com\",\"accountEnabled\":false,\"city\":\"Pune\"}");
            Assert.Equal("o-1", user.Id);
            Assert.Equal("Ann Lee", user.Name);
            Assert.Equal("ann@contoso.com", user.Email);
            Assert.False(user.IsActive);
            Assert.Equal("Pune", user.City);

            // With no mail, the first of the two otherMails wins over the principal name.
            Assert.Equal("a@x.com", parser.ParseFullProfile("{\"otherMails\":[\"a@x.com\",\"b@x.com\"],\"userPrincipalName\":\"ann.lee@contoso.com\"}").Email);
            Assert.Equal("ann.lee@contoso.com", parser.ParseFullProfile("{\"userPrincipalName\":\"ann.lee@contoso.com\"}").Email);
            // The doubled escapes make the JSON value ANN\lee, and with no mail or otherMails the
            // expected Email is null.
            Assert.Null(parser.ParseFullProfile("{\"userPrincipalName\":\"ANN\\\\lee\"}").Email);
            // A null accountEnabled reads as active, unlike the explicit false in the first
            // profile.
            Assert.True(parser.ParseFullProfile("{\"objectId\":\"o-2\",\"accountEnabled\":null}").IsActive);
        }

        [Fact]
        public void UnreadableProfilesGiveNullAndAreLogged()
        {
            var logger = new Logger();
            Assert.Null(new AzureActiveDirectoryProfileParser(logger).ParseFullProfile("not json"));
            Assert.Equal(TraceEventType.Error, logger.Entries.Take());
            Assert.Null(new AzureActiveDirectoryProfileParser(logger).ParseFullProfile(""));
            Assert.Null(new LinkedInProfileParser(logger).ParseFullProfile(null));
            Assert.Null(new LinkedInProfileParser(logger).ParseFullProfile("not json"));
        }

        [Fact]
        public void NetworkProfileMapsItsNames()
        {
            var user = new LinkedInProfileParser(new Logger()).ParseFullProfile("{\"id\":\"li-9\",\"formattedName\":\"Ann Lee\",\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"emailAddress\":\"ann@contoso.com\",\"location\":\"IN\"}");

            Assert.Equal("li-9", user.Id);
            Assert.Equal("Ann Lee", user.DisplayName);
            Assert.Equal("ann@contoso.com", user.Email);
            // UserPrincipalName is filled from emailAddress, since this profile JSON has no field
            // of that name.
            Assert.Equal("ann@contoso.com", user.UserPrincipalName);
            Assert.Equal("IN", user.Country);
        }
    }
}
