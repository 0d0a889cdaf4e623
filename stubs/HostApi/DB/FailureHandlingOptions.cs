// Stand-in for the host's API: how a transaction handles the failures it posts.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Each setter returns the same options object, so calls can be chained.
    /// </summary>
    public class FailureHandlingOptions
    {
        public bool ForcedModalHandling { get; private set; } = true;
        public bool ClearAfterRollback { get; private set; }
        public IFailuresPreprocessor FailuresPreprocessor { get; private set; }

        public FailureHandlingOptions SetForcedModalHandling(bool value) { ForcedModalHandling = value; return this; }

        public FailureHandlingOptions SetClearAfterRollback(bool value) { ClearAfterRollback = value; return this; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { FailuresPreprocessor = preprocessor; return this; }
    }
}
