/*
 * Possible dialog answers; Undefined is first, so it is the default value.
 */
namespace EnvironmentSwitcher.Dialog
{
    public enum DialogResults
    {
        Undefined,
        Ok,
        Yes,
        No
    }
}
