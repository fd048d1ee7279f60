/*
 * Holds one cache key string, "TableMetaData", named for table metadata.
 */
namespace NorbeVex.Library
{
    public static class LibraryCacheKeyConstants
    {
        public const string TableMetaDataCacheKey = "TableMetaData";
    }
}
