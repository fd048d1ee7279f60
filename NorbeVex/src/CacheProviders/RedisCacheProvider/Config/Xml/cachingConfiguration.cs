using System;
using System.Xml.Serialization;
using System.Xml;
using NorbeVex.Library;
namespace NorbeVex.CacheProviders.RedisCacheProvider.Config.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class cachingConfiguration {
        
        private cachingConfigurationAdd[] cacheManagersField;
        
        private string defaultCacheManagerField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Add", IsNullable=false)]
        public cachingConfigurationAdd[] cacheManagers {
            get {
                return this.cacheManagersField;
            }
            set {
                this.cacheManagersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string defaultCacheManager {
            get {
                return this.defaultCacheManagerField;
            }
            set {
                this.defaultCacheManagerField = value;
            }
        }
    }
}
