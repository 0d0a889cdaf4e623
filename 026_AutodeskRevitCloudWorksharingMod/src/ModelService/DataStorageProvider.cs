/*
 * Keeps one process-wide IDataStorage, built through a dependency-injection container from a
 * provider name. Asking again for the provider that is already cached returns the same object.
 * Asking for a different name builds a new storage and replaces the cached one. The singleton
 * instance itself is created with double-checked locking.
 */
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Amazon.SecurityToken;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.RevitServer.Storage;
using Autodesk.RevitServer.Storage.S3;
using Microsoft.Extensions.Logging;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public class DataStorageProvider
    {
 
        /// <summary>
        /// The storage most recently built. Its Name decides whether later requests can reuse it.
        /// </summary>
        private IDataStorage _dataStorage;

        private static readonly object _lockObject = new object();
        private static DataStorageProvider _instance = null;
        public static DataStorageProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from each creating an instance.
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataStorageProvider();
                        }
                    }
                }
                return _instance;
            }
        }

        public IDataStorage GetStorageProvider(string providerName)
        {
            // string.Equals compares ordinally and is case-sensitive. A name that differs only in
            // case from the cached storage's Name builds a new storage.
            if (_dataStorage != null && CurrentProviderName.Equals(providerName))
            {
                return _dataStorage;
            }


            // Each rebuild registers the storage services in a new container. Only the resolved
            // IDataStorage is kept, not the container.
            var services = new ServiceCollection();
            services.AddRevitServerStorage(CloudWorksharingModelDataApplication.Logger, providerName);
            var serviceProvider = services.BuildServiceProvider();
            _dataStorage = serviceProvider.GetRequiredService<IDataStorage>();
       
                

            return _dataStorage;
        }

        public IDataStorage GetStorageProvider(RevitServerStorageConfiguration storageConfiguration)
        {
            if (storageConfiguration != null)
            {
                return GetStorageProvider(storageConfiguration.ProviderName);
            }
            else
            {
                // A null configuration falls back to the provider named "S3".
                return GetStorageProvider("S3");
            }
        }

        public string CurrentProviderName
        {
            get
            {
                // Returns an empty string while nothing has been built yet.
                if (_dataStorage != null)
                    return _dataStorage.Name;
                else
                    return string.Empty;
            }
        }


    }
}
