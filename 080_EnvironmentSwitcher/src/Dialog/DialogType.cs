/*
 * Lists the dialog windows DialogService can build; Alert is its only member.
 */
namespace EnvironmentSwitcher.Dialog
{
    public enum DialogType
    {
        Alert
    }
}
