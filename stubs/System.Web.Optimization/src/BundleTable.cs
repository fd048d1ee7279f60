// Stand-in for System.Web.Optimization (BundleTable, BundleCollection, Bundle): the application's
// bundles, found by their virtual path, and whether bundled URLs are used instead of single files.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Web.Optimization
{
    public static class BundleTable
    {
        private static readonly BundleCollection Table = new BundleCollection();

        public static bool EnableOptimizations { get; set; }

        public static BundleCollection Bundles
        {
            get { return Table; }
        }
    }

    public class Bundle
    {
        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; private set; }
    }

    public class BundleCollection : Collection<Bundle>
    {
        /// <summary>The application-relative URL of the bundle at this virtual path, null when there is none.</summary>
        public string ResolveBundleUrl(string bundleVirtualPath)
        {
            var bundle = this.FirstOrDefault(b => string.Equals(b.Path, bundleVirtualPath, StringComparison.OrdinalIgnoreCase));
            if (bundle == null)
            {
                return null;
            }
            return bundleVirtualPath.StartsWith("~/", StringComparison.Ordinal)
                ? (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/') + bundle.Path.Substring(1)
                : bundle.Path;
        }
    }
}
