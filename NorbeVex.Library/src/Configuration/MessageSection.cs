using NorbeVex.EL.Common.Configuration;
using System.Configuration;
namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// Represents the Configuration section of Message
    /// </summary>
    public class MessageSection : ConfigurationSection
    {
        /// <summary>
        /// Messages are read from two places: the top-level categories serve as defaults, and the
        /// language entries hold per-language categories with the same layout.
        /// </summary>
        public const string SectionName = "messageConfiguration";

        private const string CategoryProperty = "category";

        private const string LanguageProperty = "language";

        
        public MessageSection()
        {
            
        }

        /// <summary>
        /// Gets the default messages
        /// </summary>
        [ConfigurationProperty(CategoryProperty)]
        public NamedElementCollection<MessageCategoryElement> Categories
        {
            get { return (NamedElementCollection<MessageCategoryElement>)base[CategoryProperty]; }
        }

        /// <summary>
        /// Gets the language specific message
        /// </summary>
        [ConfigurationProperty(LanguageProperty)]
        public NamedElementCollection<LanguageElement> Languages
        {
            get { return (NamedElementCollection<LanguageElement>)base[LanguageProperty]; }
        }

        
    }
    /// <summary>
    /// Represents the configuration for a language element(child element of Language)
    /// </summary>
    public class LanguageElement : NamedConfigurationElement
    {
        /// <summary>
        /// Uses the same "category" element name as the section root, so language-specific messages
        /// mirror the default category tree.
        /// </summary>
        private const string CategoryProperty = "category";

        /// <summary>
        /// Gets the language specific message
        /// </summary>
        [ConfigurationProperty(CategoryProperty)]
        public NamedElementCollection<MessageCategoryElement> Categories
        {
            get { return (NamedElementCollection<MessageCategoryElement>)base[CategoryProperty]; }
        }
    }

    /// <summary>
    /// Represents the configuration for a error element
    /// </summary>
    public class MessageElement : NamedConfigurationElement
    {
        private const string valueProperty = "value";

        /// <summary>
        /// Gets the error message
        /// </summary>
        [ConfigurationProperty(valueProperty)]
        public string Value
        {
            // Read-only from code, with no setter. An absent value attribute makes ToString throw.
            get { return base[valueProperty].ToString(); }
        }
    }

    /// <summary>
    /// Represents the configuration for a error category element
    /// </summary>
    public class MessageCategoryElement : NamedConfigurationElement
    {
        private const string messageProperty = "message";
        /// <summary>
        /// Categories can nest without limit because this element contains more of its own type, so
        /// anything that walks the tree must recurse.
        /// </summary>
        private const string categoryProperty = "category";

       
        /// <summary>
        /// Gets the error configuration
        /// </summary>
        [ConfigurationProperty(messageProperty)]
        public NamedElementCollection<MessageElement> Messages
        {
            get { return (NamedElementCollection<MessageElement>)base[messageProperty]; }
        }
        /// <summary>
        /// Gets the child categories
        /// </summary>
        [ConfigurationProperty(categoryProperty)]
        public NamedElementCollection<MessageCategoryElement> Categories
        {
            get { return (NamedElementCollection<MessageCategoryElement>)base[categoryProperty]; }
        } 
    }
}
