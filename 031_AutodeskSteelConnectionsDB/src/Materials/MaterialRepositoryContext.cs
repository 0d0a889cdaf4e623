/*
 * Lazily created singleton that hands out the material repository adapter. BuildRepository stores
 * one adapter whose cache is shared by every later GetRepository call, and DistroyRepository drops
 * it again.
 */
using ASDataObjects.AstorBase;
using ASRepository;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB.Materials
{
    class MaterialRepositoryContext : IDatabaseContextManager
    {
        private static MaterialRepositoryContext instance;
        private MaterialRepositoryContext() { }
        public static MaterialRepositoryContext Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MaterialRepositoryContext();
                }
                return instance;
            }
        }

        public IRepositoryContext GetContext<T>(Dictionary<string, string> contextParams) where T : class
        {
            return null;
        }

        /// <summary>
        /// Only Material is served; for any other type this raises an SCAssert flag and returns
        /// null.
        /// </summary>
        public IRepository<T> GetRepository<T>() where T : class
        {
            IRepository<T> ret = null;
            if (typeof(T) == typeof(Material))
            {
                if (null != _materialRepository)
                {
                    ret = _materialRepository as IRepository<T>;
                }
                else
                {
                    // Without a built repository, each call returns a fresh adapter with its own
                    // empty cache, so the project materials are loaded again for it.
                    ret = new MaterialRepositoryAdapter() as IRepository<T>;
                }
            }
            else
            {
                SCAssert.Assert(false, "who wants me and for what?");
            }
            return ret;
        }

        public void BuildRepository()
        {
            _materialRepository = new MaterialRepositoryAdapter();
        }
        /// <summary>
        /// Dropping the reference makes the next GetRepository call fall back to fresh adapters
        /// until BuildRepository runs again.
        /// </summary>
        public void DistroyRepository()
        {
            _materialRepository = null;
        }

        public IDatabase GetDatabase()
        {
            SCAssert.Assert(false);
            return null;
        }

        private MaterialRepositoryAdapter _materialRepository;
    }
}
