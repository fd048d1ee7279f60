/*
 * Maps the "processors" configuration section to two named collections of processor entries, one
 * under "preprocessors" and one under "postprocessors". ProcessorProviderFactory looks entries up
 * in them by name.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Services
{
    public class ProcessorConfiguration : ConfigurationSection
    {
        public const string SectionName = "processors";

        /// <summary>
        /// Gets the pre processor providers.
        /// </summary>
        /// <value>The pre processor providers.</value>
        [ConfigurationProperty("preprocessors")]
        public NamedElementCollection<ProcessorProviderData> PreProcessorProvider
        {
            get
            {
                // Reads the collection that the configuration system parsed for the
                // "preprocessors" element.
                return ((NamedElementCollection<ProcessorProviderData>)base[preProcessorProviderProperty]);
            }
        }

        /// <summary>
        /// Gets the post processor providers.
        /// </summary>
        /// <value>The post processor providers.</value>
        [ConfigurationProperty("postprocessors")]
        public NamedElementCollection<ProcessorProviderData> PostProcessorProvider
        {
            get
            {
                return ((NamedElementCollection<ProcessorProviderData>)base[postProcessorProviderProperty]);
            }
        }

        /// <summary>
        /// The getters index the section by these constants, so each must stay equal to the string
        /// in its ConfigurationProperty attribute. Otherwise the lookup no longer finds the
        /// declared property.
        /// </summary>
        public const string preProcessorProviderProperty = "preprocessors";
        public const string postProcessorProviderProperty = "postprocessors";
    }
}
