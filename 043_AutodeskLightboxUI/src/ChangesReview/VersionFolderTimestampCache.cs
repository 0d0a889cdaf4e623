/*
 * Stores a start timestamp and an end timestamp for each version folder in two dictionaries
 * guarded by one lock, so calls from different threads do not interleave inside them. Setting a
 * value overwrites any earlier one. Reading a folder that has no stored value returns
 * DateTimeOffset.MaxValue instead of throwing. Removing a folder clears both of its timestamps,
 * and removing a folder that is not there does nothing.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.LightboxUI.ChangesReview
{
    // cache to store local folder timestamp for corresponding component version
    internal class VersionFolderTimestampCache
    {
        /// <summary>
        /// One lock covers both maps, so RemoveData and RemoveAllData clear start and end together.
        /// </summary>
        private readonly object _dataLock = new object();
        private Dictionary<string, DateTimeOffset> _mapVersionFolder2StartTimestamp = new Dictionary<string, DateTimeOffset>();
        private Dictionary<string, DateTimeOffset> _mapVersionFolder2EndTimestamp = new Dictionary<string, DateTimeOffset>();
        
        public void SetStart(string folder, DateTimeOffset dt)
        {
            lock (_dataLock)
            {
                _mapVersionFolder2StartTimestamp[folder] = dt;
            }
        }
        public void SetEnd(string folder, DateTimeOffset dt)
        {
            lock (_dataLock)
            {
                _mapVersionFolder2EndTimestamp[folder] = dt;
            }
        }
        
        public DateTimeOffset GetStart(string folder)
        {
            // TryGetValue writes the default value into dt on a miss, which is why MaxValue is
            // assigned again afterwards.
            DateTimeOffset dt = DateTimeOffset.MaxValue;
            lock (_dataLock)
            {
                if(!_mapVersionFolder2StartTimestamp.TryGetValue(folder, out dt)) 
                    dt = DateTimeOffset.MaxValue;
            }            
            return dt;
        }
        
        public DateTimeOffset GetEnd(string folder)
        {
            DateTimeOffset dt = DateTimeOffset.MaxValue;
            lock (_dataLock)
            {
                if (!_mapVersionFolder2EndTimestamp.TryGetValue(folder, out dt))
                    dt = DateTimeOffset.MaxValue; 
            }            
            return dt;
        }

        public void RemoveData(string folder)
        {
            lock (_dataLock)
            {
                _mapVersionFolder2StartTimestamp.Remove(folder);
                _mapVersionFolder2EndTimestamp.Remove(folder);
            }
        }

        public void RemoveAllData()
        {
            lock (_dataLock)
            {
                _mapVersionFolder2StartTimestamp.Clear();
                _mapVersionFolder2EndTimestamp.Clear();
            }
        }
    }
}
