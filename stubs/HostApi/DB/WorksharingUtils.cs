// Stand-in for the host's API: worksharing helpers: whether a copy is as new as its cloud central model.
using System;
using Autodesk.Revit.DB.Collaborate;

namespace Autodesk.Revit.DB
{
    public static class WorksharingUtils
    {
        public static bool IsUpToDate(ModelPath centralPath, int version, Guid episode, Guid modelIdentity)
        {
            if (!CloudCentralModels.Latest.TryGetValue(centralPath.GetModelGUID(), out var latest))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The central model does not exist.");
            }
            return modelIdentity == centralPath.GetModelGUID() && version == latest.Version && episode == latest.Episode;
        }
        /// <summary>Who owns an element in a workshared document; the stand-in's documents are not workshared.</summary>
        public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId) => CheckoutStatus.OwnedByCurrentUser;
    }
}
