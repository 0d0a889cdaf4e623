/*
 * Supplies fixed colours, corner radii and captions from the resource strings for environment
 * buttons: one set for the current environment and one for an environment offered for selection.
 */
using EnvironmentSwitcher.Properties;

namespace EnvironmentSwitcher.Constants
{
    public class ButtonStyleConstants
    {
        public string AvailableForSelectionEnvBGColor => "#FFFFFF";
        public string CurrentEnvBGColor => "#ECEBEA";
        public int CurrentEnvBorderRadius => 7;
        public int AvailableForSelectionBorderRadius => 2;
        public string CurrentFontColor => "#8B8989";
        public string AvailableForSelectionFontColor=> "#000000";
        public string CurrentEnvButtonText => Resources.CurrentButtonText;
        public string AvailableForSelectionButtonText => Resources.MakeCurrentButtonText;
    }
}
