using System.Collections.Generic;
using System.Threading;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    /// <summary>
    /// Class for supporting debug options only used in test environments. For examples, test systems which needs to verify results of different debug
    /// options combinations
    /// </summary>
    public sealed class ServerTestDebugMode
    {
        private static ServerTestDebugMode instance;
        /// <summary>
        /// The dictionary is not synchronized. Setting overrides while other threads read switches
        /// is not protected here.
        /// </summary>
        private Dictionary<string, bool> mDebugModesForTest = new Dictionary<string, bool>();
        private ServerTestDebugMode()
        {
        }

        /// <summary>
        /// indexer for getting a value of corresponding key. if key doesnt exist then return default value false
        /// </summary>
        public bool this[string debugmode]
        {
            get
            {
                // A null or empty key is never stored and always reads as false, so it cannot
                // enable anything.
                if (string.IsNullOrEmpty(debugmode))
                {
                    return false;
                }
                bool isEnabled = false;
                mDebugModesForTest.TryGetValue(debugmode, out isEnabled);
                return isEnabled;
            }
            set
            {
                if (string.IsNullOrEmpty(debugmode))
                {
                    return;
                }
                mDebugModesForTest[debugmode] = value;
            }
        }
        /// <summary>
        /// lazy init for class
        /// </summary>
        public static ServerTestDebugMode Instance
        {
            get
            {
                // Thread-safe lazy creation, so concurrent first calls end with one shared
                // instance.
                LazyInitializer.EnsureInitialized(ref instance,
                                           () => new ServerTestDebugMode());

                return instance;
            }
        }
    }
}
