// Stand-in for Enterprise Library's cache manager configuration elements (Microsoft.Practices.EnterpriseLibrary.Caching.Configuration):
// the bases of the project's cache manager data classes.
using System;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Configuration
{
    public class CacheManagerDataBase : NameTypeConfigurationElement
    {
        public CacheManagerDataBase()
        {
        }

        public CacheManagerDataBase(string name, Type type)
            : base(name, type)
        {
        }
    }

    public class CustomCacheManagerData : CacheManagerDataBase
    {
        public CustomCacheManagerData()
        {
        }

        public CustomCacheManagerData(string name, Type type)
            : base(name, type)
        {
        }
    }
}
