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
    public class cachingConfigurationAdd : IRedisCacheConfig {
        
        private string nameField;
        
        private string typeField;

        private string hostNameField;

        private string accessKeyField;

        private int portField;

        private bool portFieldSpecified;

        private int connectRetryField;

        private bool connectRetryFieldSpecified;

        private int connectTimeoutField;

        private bool connectTimeoutFieldSpecified;

        private int syncTimeoutField;

        private bool syncTimeoutFieldSpecified;

        private bool sslField;

        private bool allowAdminField;

        private bool useLocalCacheField;

        private bool useLocalCacheFieldSpecified;

        private int localCacheTtlField;

        private bool localCacheTtlFieldSpecified;

        private string syncKeysField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HostName {
            get
            {
                return this.hostNameField;
            }
            set
            {
                this.hostNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AccessKey {
            get
            {
                return this.accessKeyField;
            }
            set
            {
                this.accessKeyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Port {
            get
            {
                return this.portField;
            }
            set
            {
                this.portField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PortSpecified {
            get
            {
                return this.portFieldSpecified;
            }
            set
            {
                this.portFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ConnectRetry {
            get
            {
                return this.connectRetryField;
            }
            set
            {
                this.connectRetryField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConnectRetrySpecified {
            get
            {
                return this.connectRetryFieldSpecified;
            }
            set
            {
                this.connectRetryFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ConnectTimeout {
            get
            {
                return this.connectTimeoutField;
            }
            set
            {
                this.connectTimeoutField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConnectTimeoutSpecified {
            get
            {
                return this.connectTimeoutFieldSpecified;
            }
            set
            {
                this.connectTimeoutFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int SyncTimeout {
            get
            {
                return this.syncTimeoutField;
            }
            set
            {
                this.syncTimeoutField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SyncTimeoutSpecified {
            get
            {
                return this.syncTimeoutFieldSpecified;
            }
            set
            {
                this.syncTimeoutFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Ssl {
            get
            {
                return this.sslField;
            }
            set
            {
                this.sslField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllowAdmin {
            get
            {
                return this.allowAdminField;
            }
            set
            {
                this.allowAdminField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UseLocalCache {
            get
            {
                return this.useLocalCacheField;
            }
            set
            {
                this.useLocalCacheField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseLocalCacheSpecified {
            get
            {
                return this.useLocalCacheFieldSpecified;
            }
            set
            {
                this.useLocalCacheFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LocalCacheTtl {
            get
            {
                return this.localCacheTtlField;
            }
            set
            {
                this.localCacheTtlField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LocalCacheTtlSpecified {
            get
            {
                return this.localCacheTtlFieldSpecified;
            }
            set
            {
                this.localCacheTtlFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SyncKeys {
            get
            {
                return this.syncKeysField;
            }
            set
            {
                this.syncKeysField = value;
            }
        }
    }
}
