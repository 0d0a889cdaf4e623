// Stand-in for the native alignment engine's wrapper (part 024 needs the native engine): its status codes; below 100 is success.
namespace Gardenia.AlignmentCLR
{
    public enum StatusCode
    {
        kSuccess = 0,
        kWarning = 50,
        kFailure = 100,
        kOutOfRange = 101,
        kNoCurve = 102
    }
}
