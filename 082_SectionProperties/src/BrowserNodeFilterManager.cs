/*
 * Holds the process-wide filter state for browser nodes: two filter lists checked in order, and a
 * single reusable name filter. BrowserNode.filterImpl asks PassFilters about each node. The search
 * path sets the name filter through UpdateBrowserNodeNameFilter and then reads HasNodePassed to
 * learn whether anything matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SectionProperties
{
    class BrowserNodeFilterManager
    {
        private static BrowserNodeFilterManager nodeFilterManager = new BrowserNodeFilterManager();
       
        private IList<IBrowerNodeFilter> browserNodeFilters = new List<IBrowerNodeFilter>();
        private IList<IBrowerNodeFilter> browserNodePreFilters = new List<IBrowerNodeFilter>();

        private BrowserNodeNameFilter browserNodeNameFilter;

        /// <summary>
        /// Returns the shared instance, creating a new one if the static field is null, so callers
        /// always get an object.
        /// </summary>
        public static BrowserNodeFilterManager Current
        {
            get
            {
                BrowserNodeFilterManager tmp = null;
                if (nodeFilterManager == null)
                {
                    tmp = new BrowserNodeFilterManager();
                    nodeFilterManager = tmp;
                }
                else
                {
                    tmp = nodeFilterManager;
                }

                return tmp;
            }
        }

        /// <summary>
        /// A node must pass every pre-filter and then every filter. Null entries are skipped and
        /// the first rejection ends the check, so with empty lists every node passes.
        /// </summary>
        public bool PassFilters(BrowserNode node)
        {
            if (!PassPreFilters(node))
            {
                return false;
            }

            foreach (IBrowerNodeFilter filter in browserNodeFilters)
            {
                if(filter == null)
                    continue;

                if (!filter.PassesFilter(node))
                {
                    return false;
                }
            }

            return true;
        }

        public bool PassPreFilters(BrowserNode node)
        {
            foreach (IBrowerNodeFilter filter in browserNodePreFilters)
            {
                if(filter == null)
                    continue;

                if (!filter.PassesFilter(node))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null or empty name takes the name filter out of the active list but keeps the object.
        /// A later keyword then updates and re-adds that same instance instead of creating another.
        /// </summary>
        public void UpdateBrowserNodeNameFilter(string name)
        {
            bool updatedByRemove = String.IsNullOrEmpty(name);

            if (!updatedByRemove)
            {
                if (null == browserNodeNameFilter)
                {
                    browserNodeNameFilter = new BrowserNodeNameFilter(name);
                    browserNodeFilters.Add(browserNodeNameFilter);
                }
                else
                {
                    browserNodeNameFilter.Update(name);
                    if (!browserNodeFilters.Contains(browserNodeNameFilter))
                    {
                        browserNodeFilters.Add(browserNodeNameFilter);
                    }
                }

            }
            else
            {
                browserNodeFilters.Remove(browserNodeNameFilter);
            }
        }

        /// <summary>
        /// Returns false when no name filter is active. Otherwise it is true only if the name
        /// filter has let at least one node through since its keyword was last set.
        /// </summary>
        public bool HasNodePassed
        {
            get
            {
                if (browserNodeNameFilter == null || !browserNodeFilters.Contains(browserNodeNameFilter))
                    return false;

                return browserNodeNameFilter.HasNodePassed;
            }
        }

    
    }
}
