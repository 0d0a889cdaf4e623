using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Service providing CWS document management functionalities. For example
    /// * register A360 resource server
    /// </summary>
    public interface ICloudWorksharingDocumentManagementService
    {
        /// <summary>
        /// A360 resource server ID.
        /// </summary>
        Guid A360ResourceServerId { get; }

        /// <summary>
        /// Gets the A360 resource server. 
        /// This needs to be called once only when the document management
        /// service is registered in the document management runtime.
        /// </summary>
        IA360ResourceServer GetA360ResourceServer();

        /// <summary>
        /// Register A360 cloud model resource server info when document is preopened.
        /// </summary>
        /// <param name="app">Revit app.</param>
        /// <param name="doc">Document being postopend.</param>
        /// <returns>True if a A360 resource server registration occurred, otherwise False.</returns>
        bool ManageA360ResourceServerRegistration(Application app, Document doc);
    }

}
