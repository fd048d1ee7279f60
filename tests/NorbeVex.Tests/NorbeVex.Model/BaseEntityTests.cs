/*
 * Checks how BaseEntity takes EntityIdentifier from the EntityIdentifier attribute. A name given
 * in the attribute wins, an attribute without a name gives the class name, and a class without the
 * attribute gets null. A value set explicitly overrides all of these.
 */
namespace NorbeVex.Tests.Model
{
    using NorbeVex.Model;
    using Xunit;

    public class BaseEntityTests
    {
        [EntityIdentifier(Name = "Invoice")]
        private class NamedEntity : BaseEntity
        {
        }

        [EntityIdentifier]
        private class UnnamedEntity : BaseEntity
        {
        }

        private class DerivedEntity : NamedEntity
        {
        }

        private class PlainEntity : BaseEntity
        {
        }

        [Fact]
        public void EntityIdentifierComesFromTheTypesAttributeUnlessSet()
        {
            Assert.Equal("Invoice", new NamedEntity().EntityIdentifier);
            Assert.Equal("UnnamedEntity", new UnnamedEntity().EntityIdentifier);
            // The attribute on NamedEntity is not picked up by its subclass, so DerivedEntity has
            // no identifier.
            Assert.Null(new DerivedEntity().EntityIdentifier);
            Assert.Null(new PlainEntity().EntityIdentifier);
            Assert.Equal("Order", new NamedEntity { EntityIdentifier = "Order" }.EntityIdentifier);
        }
    }
}
