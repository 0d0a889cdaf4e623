// Stand-in for the maker's extensions library: null tests written as extension methods.
namespace Autodesk.Extensions.Comparison
{
    public static class ObjectComparisonExtensions
    {
        public static bool IsNotNull<T>(this T value) => value != null;
    }
}
