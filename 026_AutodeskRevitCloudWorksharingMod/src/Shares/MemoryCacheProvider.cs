/*
 * Holds one in-memory cache for the whole process. Instance creates the provider under a lock, and
 * GetMemoryCache creates a MemoryCache with default options when none exists yet.
 */
using Microsoft.Extensions.Caching.Memory;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Shares
{
    public class MemoryCacheProvider
    {
        private static readonly object LockObject = new object();
        private static MemoryCacheProvider _instance = null;

        public static MemoryCacheProvider Instance
        {
            get
            {
                // The outer check skips the lock once set; the inner check stops a thread that
                // waited on the lock from creating another.
                if (_instance == null)
                {
                    lock (LockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new MemoryCacheProvider();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Null until GetMemoryCache first runs.
        /// </summary>
        private IMemoryCache? _cache = null;

        public IMemoryCache GetMemoryCache()
        {
            if (_cache == null)
            {
                MemoryCacheOptions cacheOpts = new MemoryCacheOptions();
                _cache = new MemoryCache(cacheOpts);
            }

            return _cache;
        }
    }
}
