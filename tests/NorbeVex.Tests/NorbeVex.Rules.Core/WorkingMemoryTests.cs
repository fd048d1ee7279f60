/*
 * Moves values between an object's properties and a WorkingMemory in both directions.
 * UpdateFromObject fills the memory keys from the order. It reaches through the [Expand] Address
 * so that City is read as its own fact, and it leaves the [Ignore] Secret out. UpdateObject writes
 * facts back onto the same object, including the nested address and a string converted to the
 * enum.
 */
using NorbeVex.Library;
using NorbeVex.Rules.Core;
using Xunit;

namespace NorbeVex.Tests.RulesCore
{
    /// <summary>
    /// An entity's values as the facts a rule set reads, and the rule results written back onto it.
    /// </summary>
    public class WorkingMemoryTests
    {
        public enum OrderStatus { Open, Approved }

        public class Address
        {
            public string City { get; set; }
        }

        public class Order
        {
            public int Age { get; set; }
            public OrderStatus Status { get; set; }
            [Expand]
            public Address Address { get; set; }
            [Ignore]
            public string Secret { get; set; }
        }

        [Fact]
        public void EntityFillsItsFactsAndTakesTheResultsBack()
        {
            var order = new Order { Age = 30, Address = new Address { City = "Oslo" }, Secret = "kept" };
            var memory = new WorkingMemory();
            // The keys are set before reading. Secret is seeded as null and stays null, although
            // the order holds "kept".
            memory["Age"] = 0;
            memory["Address"] = null;
            memory["City"] = null;
            memory["Secret"] = null;

            memory.UpdateFromObject(order);

            Assert.Equal(30, memory["Age"]);
            Assert.Equal("Oslo", memory["City"]);
            Assert.Null(memory["Secret"]);

            memory["Age"] = 31;
            // Lower-case "approved" becomes OrderStatus.Approved, so the conversion to the enum
            // ignores case.
            memory["Status"] = "approved";
            memory["City"] = "Bergen";
            memory.UpdateObject(order);

            Assert.Equal(31, order.Age);
            Assert.Equal(OrderStatus.Approved, order.Status);
            Assert.Equal("Bergen", order.Address.City);
            // Secret is not written back either, so the ignored property keeps its value.
            Assert.Equal("kept", order.Secret);
        }
    }
}
