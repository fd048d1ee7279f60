/*
 * RuleNode is a graph type for the XML round trip. It holds a back reference to its parent, a
 * child listed twice, a case-insensitive dictionary holding a node, a StringSet, an enum, a UTC
 * DateTime, a decimal and a Checksum. The first test checks that XmlRepresentation restores
 * values, object identity and the dictionary's comparer. The other tests cover DataList reading
 * between rows and LogSession entries filtered by module and tenant.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;
using Xunit;

namespace NorbeVex.Tests.RulesUtils
{
    public enum RuleState
    {
        Draft,
        Published
    }

    public class RuleNode
    {
        public string Name;
        public RuleNode Parent;
        public List<RuleNode> Children = new List<RuleNode>();
        /// <summary>
        /// The OrdinalIgnoreCase comparer must survive the round trip: the test reads back "Limit"
        /// as "limit" and "Owner" as "OWNER".
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// ";" is the separator the set uses to split and join StringValue.
        /// </summary>
        public StringSet Tags = new StringSet(";");
        public RuleState State { get; set; }
        public DateTime Changed { get; set; }
        public decimal Rate { get; set; }
        public Checksum Checksum = new Checksum();

        public Dictionary<string, object> Values
        {
            get { return this.values; }
        }
    }

    /// <summary>Rulesets are stored as XML of their object graph, and rule runs write to the rules log.</summary>
    public class RulesUtilsTests
    {
        [Fact]
        public void ObjectGraphRoundTripsThroughXml()
        {
            // The name holds <, & and > to check that XML escaping restores them unchanged.
            var root = new RuleNode { Name = "root <&>", State = RuleState.Published, Changed = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc), Rate = 12.345m };
            var child = new RuleNode { Name = "child", Parent = root };
            root.Children.Add(child);
            // The same child object is added twice, so the reader must give back one shared
            // instance, not two copies.
            root.Children.Add(child);
            root.Values["Limit"] = 10;
            root.Values["Owner"] = child;
            root.Tags.StringValue = "a;b";

            string xml = XmlRepresentation.ToXML(root);
            var read = (RuleNode)XmlRepresentation.FromXML(xml);

            Assert.Equal("root <&>", read.Name);
            Assert.Equal(RuleState.Published, read.State);
            // DateTime equality compares ticks only, not Kind, so this checks the instant but not
            // that it is still UTC.
            Assert.Equal(root.Changed, read.Changed);
            Assert.Equal(12.345m, read.Rate);
            Assert.Equal(root.Checksum.Value, read.Checksum.Value);
            Assert.Equal(2, read.Children.Count);
            Assert.Same(read.Children[0], read.Children[1]);
            Assert.Same(read, read.Children[0].Parent);
            Assert.Equal(10, read.Values["limit"]);
            Assert.Same(read.Children[0], read.Values["OWNER"]);
            Assert.Equal("a;b", read.Tags.ToString());
        }

        [Fact]
        public void NewRowAfterReadingTheListIsTheRowWritten()
        {
            var list = new DataList("Name");
            list.NewRow();
            list["Name"] = "first";
            // Reading the list between rows must not change where the next NewRow writes. The
            // result holds "first" then "second".
            list.ToList("Name");

            list.NewRow();
            list["Name"] = "second";

            Assert.Equal(new object[] { "first", "second" }, list.ToList("Name"));
        }

        [Fact]
        public void LogSessionWritesEntriesOfItsTenantAndModule()
        {
            var log = new MemoryLog();
            // Entries carry this tenant and module. ToList filters on both, so another tenant id
            // returns nothing.
            var session = new LogSession(log) { TenantId = "t1", ModuleName = "RulesTest" };

            session.Trace("step {0}", 1);
            session.Warning("careful");
            session.VariableInfo("names", new List<string>());

            List<LogEntry> entries = log.Entries.ToList("RulesTest", "t1");
            // Trace formats its arguments ("step {0}" with 1 gives "step 1") and has an empty
            // CssClass, while Warning uses "warn".
            Assert.Contains(entries, e => e.Message == "step 1" && e.CssClass == string.Empty);
            Assert.Contains(entries, e => e.Message == "careful" && e.CssClass == "warn");
            Assert.Empty(log.Entries.ToList("RulesTest", "other-tenant"));
        }
    }
}
