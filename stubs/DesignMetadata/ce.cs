// Stand-in for the native std::map<string, DesignTreeFolderNode*> that part 059's writer keeps its folders in.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using autodesk.cloudplatform.designmetadata;

namespace std
{
    public struct ce
    {
        private int m_handle;

        private static readonly Dictionary<int, Dictionary<string, IntPtr>> s_maps = new Dictionary<int, Dictionary<string, IntPtr>>();
        private static int s_next;

        public static unsafe ce* Create()
        {
            lock (s_maps)
            {
                var map = (ce*)Marshal.AllocHGlobal(sizeof(ce));
                map->m_handle = ++s_next;
                s_maps[map->m_handle] = new Dictionary<string, IntPtr>();
                return map;
            }
        }

        public static unsafe DesignTreeFolderNode* Find(ce* map, string key)
        {
            lock (s_maps)
            {
                return s_maps[map->m_handle].TryGetValue(key, out var folder) ? (DesignTreeFolderNode*)folder : null;
            }
        }

        public static unsafe void Insert(ce* map, string key, DesignTreeFolderNode* folder)
        {
            lock (s_maps)
            {
                // A key already in the map gets the new folder here, unlike std::map's insert,
                // which keeps the entry that is there and leaves the map unchanged.
                s_maps[map->m_handle][key] = (IntPtr)folder;
            }
        }

        public static unsafe void Destroy(ce* map)
        {
            lock (s_maps)
            {
                s_maps.Remove(map->m_handle);
                Marshal.FreeHGlobal((IntPtr)map);
            }
        }
    }
}
