/*
 * Builds the User-Agent value from the product release name, with spaces turned into dots, then a
 * slash and the build version. It is computed on first use and reused after that.
 */
using Autodesk.Revit.CloudWorksharing.Shared;
using System;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    public class ProductInfoProvider : IProductInfoProvider
    {
        private string _userAgent;

        public string GetUserAgent()
        {
            if (String.IsNullOrEmpty(_userAgent))
            {
                _userAgent = DataStorageServices.AutoNameService.getProductReleaseName().Replace(" ", ".") + "/" + DataStorageServices.AutoNameService.getVersionBuild();
            }

            return _userAgent;
        }
    }
}
