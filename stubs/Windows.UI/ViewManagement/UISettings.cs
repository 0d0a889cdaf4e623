// Stand-in for the Windows SDK: the system's UI settings. This machine has no Windows theme: its desktop's theme setting
// (GTK_THEME, e.g. "Adwaita:dark") gives it, a dark theme with a black background and white text, else the reverse.
using System;

namespace Windows.UI.ViewManagement
{
    public class UISettings
    {
        public Color GetColorValue(UIColorType desiredColor)
        {
            var dark = (Environment.GetEnvironmentVariable("GTK_THEME") ?? string.Empty).EndsWith(":dark", StringComparison.OrdinalIgnoreCase);
            var value = (byte)((desiredColor == UIColorType.Background) != dark ? 255 : 0);
            return new Color { A = 255, R = value, G = value, B = value };
        }
    }
}
