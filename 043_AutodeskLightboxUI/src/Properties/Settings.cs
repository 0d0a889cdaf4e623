using System.Configuration;

namespace Autodesk.LightboxUI.Properties
{
    /// <summary>The part's user settings, saved when the rules dialog closes.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());
    }
}
