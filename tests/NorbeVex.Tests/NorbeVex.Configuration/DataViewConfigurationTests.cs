/*
 * Tests that the data view and module configuration readers keep their values through a read with
 * ReadFromXml and a write back with GenerateConfigXml. The written XML is parsed again, and single
 * attributes and elements are checked. The tests show that an optional attribute absent from the
 * input is also absent from the output. A threshold written under a comma-decimal culture keeps
 * its dot.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NorbeVex.Configuration;
using Xunit;

namespace NorbeVex.Tests.Configuration
{
    public class DataViewConfigurationTests
    {
        /// <summary>
        /// One view with two fields. Number sets IsVisible and Ordinal but not IsEditable or
        /// MaxLength, while Status sets only a PickupListId, so both the set and the unset optional
        /// attributes are covered.
        /// </summary>
        private const string DataViews =
            "<DataViewConfiguration><DataViews>" +
            "<DataView ID='7' Name='OrderList' MainEntity='Order' Description='Orders'>" +
            "<Features><Feature>Orders</Feature></Features>" +
            "<Fields>" +
            "<Field FieldId='Number' EntityFieldIdentifier='Order_Number' FieldType='Text' DisplayName='Number' IsVisible='True' Ordinal='3' />" +
            "<Field FieldId='Status' EntityFieldIdentifier='Order_Status' FieldType='PickupList' DisplayName='Status' PickupListId='OrderStatus' />" +
            "</Fields></DataView>" +
            "</DataViews></DataViewConfiguration>";

        [Fact]
        public void ADataViewReadFromXmlIsWrittenBackWithItsOptionalAttributesOnlyWhenSet()
        {
            // Absent flags and numbers read as false and 0, and are left out again when written.
            XElement view = XElement.Parse(new DataViewConfigExpression().ReadFromXml(DataViews).GenerateConfigXml()).Element("DataViews").Element("DataView");
            Assert.Equal("7", (string)view.Attribute("ID"));
            Assert.Equal("Orders", (string)view.Attribute("Description"));
            Assert.Equal("Orders", (string)view.Element("Features").Element("Feature"));

            XElement number = view.Element("Fields").Element("Field");
            Assert.Equal("True", (string)number.Attribute("IsVisible"));
            Assert.Equal("3", (string)number.Attribute("Ordinal"));
            // IsEditable and MaxLength were absent on input and read as false and 0, and those
            // defaults are not written out.
            Assert.Null(number.Attribute("IsEditable"));
            Assert.Null(number.Attribute("MaxLength"));

            // The cast relies on the written Status field coming directly after Number, with no
            // other node between them.
            XElement status = (XElement)number.NextNode;
            Assert.Equal("OrderStatus", (string)status.Attribute("PickupListId"));
            Assert.Null(status.Attribute("IsVisible"));
        }

        [Fact]
        public void AHiddenPickListFieldKeepsItsDefaultAndMultiLineWhenWrittenBack()
        {
            // Adds three optional attributes to the Status field only; the Number field stays as
            // it is in the constant.
            string xml = DataViews.Replace("PickupListId='OrderStatus'", "PickupListId='OrderStatus' IsHidden='True' DefaultValue='Open' IsMultiLine='True'");
            // Last finds the Status field, because it is written after Number.
            XElement status = XElement.Parse(new DataViewConfigExpression().ReadFromXml(xml).GenerateConfigXml()).Descendants("Field").Last();
            Assert.Equal(new[] { "True", "Open", "True" }, new[] { "IsHidden", "DefaultValue", "IsMultiLine" }.Select(a => (string)status.Attribute(a)));
        }

        [Fact]
        public void AModuleUsageThresholdReadsAndWritesTheSameUnderACommaDecimalCulture()
        {
            // The culture is saved so that the finally block can restore it even when an assertion
            // fails, and later tests on this thread then see the old culture again.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as decimal separator. A culture-bound parse or format would
            // therefore not give back "2.5", which the assertion below requires.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string xml = new ModuleConfig().ReadFromXml("<ModuleConfiguration><Modules><Module Code='Orders' Name='Orders'><Usages><Usage Code='Storage'>" +
                    "<Name>Storage</Name><TypeCode>GB</TypeCode><TypeName>Size</TypeName><Threshold>2.5</Threshold></Usage></Usages></Module></Modules></ModuleConfiguration>").GenerateConfigXml();
                Assert.Equal("2.5", (string)XElement.Parse(xml).Descendants("Threshold").Single());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
