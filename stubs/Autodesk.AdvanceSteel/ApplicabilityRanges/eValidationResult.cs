// Stand-in for the steel modelling libraries: the result of checking a range of applicability's condition.
namespace Autodesk.AdvanceSteel.ApplicabilityRanges
{
    public enum eValidationResult
    {
        kPass,
        kFail,
        /// <summary>No forces (or no input element) to check the condition against.</summary>
        kNoData,
    }
}
