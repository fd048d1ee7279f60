/*
 * Specializes CacheBase to object values and adds generic-default inserts, merging of another
 * cache, and a public Count.
 */
namespace NorbeVex.Rules.Utils
{
    public class DataCache : CacheBase<object>, IDataCache<object>
    {
        public void Add<T>(string key)
        {
            // Stores default(T) boxed as object, e.g. 0 for int and null for any class.
            Add(key, default(T));
        }
        public void Add(DataCache vc)
        {
            foreach (string key in vc.Keys)
            {
                // Overwrites keys already present instead of throwing.
                this[key] = vc.Dict[key];
            }
        }
        public int Count
        {
            get
            {
                return Dict.Count;
            }
        }
    }
}
