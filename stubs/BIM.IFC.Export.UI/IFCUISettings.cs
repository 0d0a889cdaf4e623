// Stand-in for the open IFC exporter's user interface library: its settings, here only its version.
namespace BIM.IFC.Export.UI
{
    public static class IFCUISettings
    {
        public static string GetAssemblyVersion() => typeof(IFCUISettings).Assembly.GetName().Version.ToString();
    }
}
