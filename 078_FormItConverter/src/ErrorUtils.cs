using System;
using Autodesk.Revit.DB;

namespace FormItConverter
{
    /// <summary>
    /// The failures the conversion to and from the conceptual-design program posts, registered once while the host starts.
    /// </summary>
    public static class ErrorUtils
    {
        public static readonly FailureDefinitionId ConversionFailedId = new FailureDefinitionId(new Guid("8f0c4e1a-2b7d-4c3e-9a51-6d0f78c20078"));

        private static bool initialized_;

        public static void initializeFailureDefinition()
        {
            if (initialized_)
            {
                return;
            }
            FailureDefinition.CreateFailureDefinition(ConversionFailedId, FailureSeverity.Warning, "The conceptual-design content could not be converted.");
            initialized_ = true;
        }
    }
}
