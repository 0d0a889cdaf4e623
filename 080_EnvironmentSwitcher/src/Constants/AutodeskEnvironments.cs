/*
 * Names the two environments a switch can target, numbered from one.
 */
namespace EnvironmentSwitcher.Constants
{
    public enum AutodeskEnvironments
    {
        Commercial = 1,
        FedRamp = 2
    }
}
