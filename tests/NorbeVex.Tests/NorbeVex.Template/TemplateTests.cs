/*
 * Fills short templates with TemplateHelper.ProcessTemplate using a fixed field dictionary, and
 * with TemplateService.GetProcessedContent using XML input, then compares the resulting text.
 * Double-brace placeholders take field values, dotted paths read the XML, if blocks keep or drop
 * their body, and template methods are evaluated whether their names are upper or mixed case.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Template.Helpers;
using NorbeVex.Template.Services;
using Xunit;

namespace NorbeVex.Tests.Template
{
    /// <summary>
    /// Templates filled from their placeholders: fields, the template's own methods, and if blocks
    /// whose conditions are evaluated against the fields.
    /// </summary>
    public class TemplateTests
    {
        /// <summary>
        /// Shared by all tests and never changed. "Empty" holds an empty string.
        /// </summary>
        private static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
        {
            { "Name", "Ada" }, { "Amount", "20" }, { "Empty", "" }
        };

        /// <summary>
        /// Fills a text with the shared fields and tenant "tenant", passing null for the other two
        /// arguments.
        /// </summary>
        private static string Fill(string text)
        {
            return TemplateHelper.ProcessTemplate(text, Fields, null, null, "tenant");
        }

        [Fact]
        public void PlaceholdersAreFilledFromTheFields()
        {
            Assert.Equal("Dear Ada, you owe 20.", Fill("Dear {{Name}}, you owe {{Amount}}."));
        }

        [Fact]
        public void DottedPlaceholdersAreReadFromTheInputXml()
        {
            string xml = "<Order><Customer>Ada</Customer><Lines><Line>1</Line><Line>2</Line></Lines></Order>";

            // Order.Customer reads the element's text, and Order.Lines.Line gives the first of the
            // repeated Line elements. Order.Missing, absent from the XML, becomes empty text.
            string text = new TemplateService().GetProcessedContent("{{Order.Customer}} owes {{Amount}} for line {{Order.Lines.Line}}{{Order.Missing}}.", "tenant", xml, Fields, null, null);

            Assert.Equal("Ada owes 20 for line 1.", text);
        }

        [Fact]
        public void IfBlockKeepsItsBodyOnlyWhenTheConditionHolds()
        {
            Assert.Equal("Hello Ada!", Fill("Hello{{if(Name == \"Ada\")}} Ada{{endif}}!"));
            // Amount is the text "20", so the condition converts it. Since 20 > 50 is false, the
            // body is dropped.
            Assert.Equal("Hello!", Fill("Hello{{if(Convert.ToInt32(Amount) > 50)}} big spender{{endif}}!"));
        }

        [Fact]
        public void IfBlockHoldsWhenAPlaceholderObjectIsMissing()
        {
            // An object array holding a single null entry does not stop the condition from being
            // evaluated against the fields.
            Assert.Equal("Hello Ada!", TemplateHelper.ProcessTemplate("Hello{{if(Name == \"Ada\")}} Ada{{endif}}!", Fields, null, new object[] { null }, "tenant"));
        }

        [Fact]
        public void TemplateMethodsCompareAndTestTheirArguments()
        {
            // Method names match in any case. Arguments are taken as raw text, so "a" equals "a",
            // and results print as True or False.
            Assert.Equal("True", Fill("{{EQUALS(a, a)}}"));
            Assert.Equal("False", Fill("{{Equals(a, b)}}"));
            Assert.Equal("True", Fill("{{ISNULLOREMPTY('')}}"));
            // TODAY and DateFormat take a .NET format string: 2024-03-05 with dd.MM.yyyy gives
            // 05.03.2024.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Fill("{{TODAY(yyyy-MM-dd)}}"));
            Assert.Equal("05.03.2024", Fill("{{DateFormat(2024-03-05, dd.MM.yyyy)}}"));
        }

        [Fact]
        public void EmptyTemplateGivesAnEmptyText()
        {
            // A null template gives an empty string, not null.
            Assert.Equal(string.Empty, Fill(null));
        }
    }
}
