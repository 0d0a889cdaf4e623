using System;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    /// <summary>
    /// The failures the site linker posts, registered with the host at start.
    /// </summary>
    public static class ErrorMessage
    {
        public static FailureDefinitionId PointsOnlyFailure { get; } = new FailureDefinitionId(new Guid("5B0D3C52-7A4E-4C8F-9E1B-0C5A2D7E8F31"));

        public static void RegisterFailureIds()
        {
            FailureDefinition.CreateFailureDefinition(PointsOnlyFailure, FailureSeverity.Warning, SiteLinkerResources.PoinsOnlyPostedWarning);
        }
    }
}
