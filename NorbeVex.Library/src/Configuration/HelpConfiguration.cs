/*
 * Declares the "helpConfiguration" section as a two-level lookup: named contexts, each holding
 * named placeholders whose only setting is a text string.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class HelpConfiguration : ConfigurationSection
    {
        public const string SectionName = "helpConfiguration";
        private const string contextProperty = "context";

        [ConfigurationProperty(contextProperty)]
        public NamedElementCollection<ContextElement> Contexts
        {
            get { return (NamedElementCollection<ContextElement>)base[contextProperty]; }
        }
    }

    /// <summary>
    /// Each context reads its placeholders from its own "placeHolder" collection, so the same
    /// placeholder name can appear under several contexts with different text.
    /// </summary>
    public class ContextElement : NamedConfigurationElement
    {
        private const string placeHolderProperty = "placeHolder";

        [ConfigurationProperty(placeHolderProperty)]
        public NamedElementCollection<PlaceHolderElement> PlaceHolders
        {
            get { return (NamedElementCollection<PlaceHolderElement>)base[placeHolderProperty]; }
        }
    }

    public class PlaceHolderElement : NamedConfigurationElement
    {
        private const string textProperty = "text";

        [ConfigurationProperty(textProperty)]
        public string Text
        {
            // Text is returned through ToString with no formatting applied.
            get { return base[textProperty].ToString(); }
            set { base[textProperty] = value; }
        }
    }
}
