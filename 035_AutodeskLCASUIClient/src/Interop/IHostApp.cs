/*
 * Defines what the UI client needs from its host. It covers reading and saving Revit load
 * combinations, cases, usages and natures, persisting modal UI state, supplying the access token,
 * language and theme, controlling the dialog, help and URLs, and reporting environment
 * restrictions.
 */
using Autodesk.Revit.DB;
using Autodesk.LCASUIClient.Interop.Helpers;

namespace Autodesk.LCASUIClient.Interop
{
    public interface IHostApp
    {

        string getFromExtensibleStorage();

        void saveLcasModalState(string state);
        
        string getLcasModalState();

        string getRevitData();
        /// <summary>
        /// Takes untyped objects; their expected shape is left to each implementation.
        /// </summary>
        string saveRevitData(object revitSaveDataIn, object revitStorageDataIn);

        LoadCombinationData[] getLoadCombinations();
        LoadCombinationData getLoadCombination(long id);

        LoadCaseData[] getLoadCases();
        LoadCaseData getLoadCase(long id);

        LoadCombinationUsageData[] getLoadCombinationUsages();
        LoadCombinationUsageData getLoadCombinationUsage(long id);

        LoadNatureData[] getLoadNatures();
        LoadNatureData getLoadNature(long id);

        string getAccessToken();

        string getLanguage();

        string getTheme();

        bool setDialogTitle(string title);

        bool closeDialog();

        bool LaunchHelp(string contextID);
        bool LaunchUrl(string url);
        bool IsFedRamp();
        bool IsDoDEnvironment_DisableCloud();

        //CIP
        bool outputToCIP(string commandName, string commandParameter, string commandParameterEx);

    }
}
