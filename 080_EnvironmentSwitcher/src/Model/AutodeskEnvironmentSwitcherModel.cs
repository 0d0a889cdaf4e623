/*
 * Plain state holder for the selected environment and the two background color strings that the
 * view model writes.
 */
using EnvironmentSwitcher.Constants;

namespace EnvironmentSwitcher.Model
{
    public class AutodeskEnvironmentSwitcherModel
    {
        public AutodeskEnvironments Environment { get; set; }
        public string CommercialBackgroundColor { get; set; }
        public string FedrampBackgroundColor { get; set; }
    }
}
