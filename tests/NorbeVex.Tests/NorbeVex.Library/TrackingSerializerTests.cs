/*
 * Checks that Serializer writes a TrackedCustomer into a History and reads it back unchanged,
 * including under a German culture. It also checks that TrackingAdapter, after TrackChanges,
 * reports only the paths that changed, and that its delta serializes only those. Each test builds
 * its own objects, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using NorbeVex.Library.Tracking;
using Xunit;

namespace NorbeVex.Tests.Library
{
    /// <summary>
    /// Nested object: its properties appear in the change set as dotted paths such as
    /// .Address.City.
    /// </summary>
    public class TrackedAddress
    {
        public string City { get; set; }
        public int Floor { get; set; }
    }

    /// <summary>
    /// Covers the property kinds the tests round trip: strings, an int, a bool, a nullable int, a
    /// nested object, a list of strings, a DateTime and a list of Guids.
    /// </summary>
    public class TrackedCustomer
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public bool Active { get; set; }
        public int? Rank { get; set; }
        public TrackedAddress Address { get; set; }
        public List<string> Tags { get; set; }
        public DateTime Joined { get; set; }
        public List<Guid> Owners { get; set; }
    }

    /// <summary>The history of a tracked entity: a snapshot written to XML and read back as the same object.</summary>
    public class TrackingSerializerTests
    {
        [Fact]
        public void SnapshotRoundTripsThroughHistoryXml()
        {
            // The name holds < and &, which an XML snapshot must escape and restore. Rank stays
            // null to check that a null nullable comes back as null and not as 0.
            var customer = new TrackedCustomer
            {
                Name = "Ann <& co>",
                Age = 41,
                Active = true,
                Rank = null,
                Address = new TrackedAddress { City = "Oslo", Floor = 3 },
                Tags = new List<string> { "gold", "new" }
            };

            History history = new Serializer().Serialize(new Changes { Current = customer });
            // The nested address is written into the snapshot text, not only the top-level fields.
            Assert.Contains("Oslo", history.SnapShot);

            var read = (TrackedCustomer)new Serializer().Deserialize(history).Current;

            Assert.Equal("Ann <& co>", read.Name);
            Assert.Equal(41, read.Age);
            Assert.True(read.Active);
            Assert.Null(read.Rank);
            Assert.Equal("Oslo", read.Address.City);
            Assert.Equal(3, read.Address.Floor);
            // List order is kept: gold, then new.
            Assert.Equal(new[] { "gold", "new" }, read.Tags);
        }

        [Fact]
        public void SnapshotWithDatesAndGuidsRoundTripsUnderAGermanCulture()
        {
            // Both cultures are saved first so the finally block can restore them; otherwise later
            // tests on this thread would run under de-DE.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            // de-DE writes dates day first with dots and uses a comma as decimal separator, so
            // output formatted with the current culture has to be read back with that same
            // culture.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                Guid owner = Guid.NewGuid();
                // Joined has a time of day, so a round trip that kept only the date would fail the
                // equality below.
                var customer = new TrackedCustomer { Name = "Ann", Joined = new DateTime(2024, 3, 5, 14, 30, 0), Owners = new List<Guid> { owner } };

                var read = (TrackedCustomer)new Serializer().Deserialize(new Serializer().Serialize(new Changes { Current = customer })).Current;

                Assert.Equal(customer.Joined, read.Joined);
                Assert.Equal(new[] { owner }, read.Owners);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void TrackedChangesNameAndSerializeOnlyWhatChanged()
        {
            var customer = new TrackedCustomer { Name = "Ann", Age = 41, Address = new TrackedAddress { City = "Oslo", Floor = 3 }, Tags = new List<string> { "gold" } };
            var adapter = new TrackingAdapter();
            adapter.TrackChanges(customer);
            customer.Address.City = "Bergen";
            customer.Tags.Add("new");

            // Adding "new" to Tags makes it item 1, reported as Inserted under Tags~1. The changed
            // City marks its own path and the root as Changed, while Name, untouched, gets no
            // entry.
            Changes changes = adapter.GetChanges(customer);
            string root = typeof(TrackedCustomer).FullName;

            Assert.Equal(ChangeStatus.Changed, changes.ChangeSet[root]);
            Assert.Equal(ChangeStatus.Changed, changes.ChangeSet[root + ".Address.City"]);
            Assert.Equal(ChangeStatus.Inserted, changes.ChangeSet[root + ".Tags~1"]);
            Assert.False(changes.ChangeSet.ContainsKey(root + ".Name"));
            // The serialized delta holds only changed values: Bergen appears, the unchanged name
            // Ann does not.
            string delta = new Serializer().Serialize(changes).Changes;
            Assert.Contains("Bergen", delta);
            Assert.DoesNotContain("Ann", delta);

            // After ApplyChanges the current state is the new baseline, so GetChanges finds
            // nothing and returns null.
            adapter.ApplyChanges();
            Assert.Null(adapter.GetChanges(customer));
        }

        [Fact]
        public void HistoryIsMarkedWithTheChangeOfTheWholeObject()
        {
            var customer = new TrackedCustomer { Name = "Ann" };
            var adapter = new TrackingAdapter();
            adapter.TrackChanges(customer);
            customer.Name = "Bea";

            // ChangeAction carries the root object's status, here Changed because Name went from
            // Ann to Bea.
            Assert.Equal(ChangeStatus.Changed, new Serializer().Serialize(adapter.GetChanges(customer)).ChangeAction);
        }

        [Fact]
        public void NoChangesCannotBeSerialized()
        {
            // A null Changes, which GetChanges returns when nothing changed, is refused with
            // ArgumentException.
            Assert.Throws<System.ArgumentException>(() => new Serializer().Serialize(null));
        }
    }
}
