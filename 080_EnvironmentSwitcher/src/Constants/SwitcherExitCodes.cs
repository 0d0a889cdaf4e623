/*
 * Switch result codes: negative values for refusals or failures, zero and positive values for
 * script outcomes.
 */
namespace EnvironmentSwitcher.Constants
{
    public enum SwitcherExitCodes
    {
        RevitIniFileDoesNotExist = -10,
        RevitIsRunning = -9,
        GenericError = -1,
        ScriptSuccess = 0,
        ScriptError = 1,
        ScriptUnknown = 10
    }
}
