// Stand-in for the steel modelling library: copies of filers.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public static class FilerExtensions
    {
        /// <summary>A filer of its own holding the same items and version.</summary>
        public static IFiler GetCopy(this IFiler filer)
        {
            var copy = new Filer();
            foreach (var item in filer.GetItems())
                copy.WriteItem(item.Value, item.Key);
            copy.WriteVersion(filer.ReadVersion());
            return copy;
        }
    }
}
