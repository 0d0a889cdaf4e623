/*
 * Holds lookup data for the content-tool code: a map from command Guids to icon names, and a small
 * record that describes a command. ContentToolsUpdateWorker reads BuiltInToolIcons for the Add
 * tool's icon and reads InternalCommand values for the names and ids in each server's Add submenu.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using AddInJournalClient;
using Newtonsoft.Json;
using System.Web;
using UserInterfaceUtility.Framework.Locale;
using UserInterfaceUtility.Framework.APIHandlers;

namespace ExternalDataMgrUI
{
    /// <summary>
    /// BuiltInToolIcons is a public static mutable dictionary, and indexing it with a Guid it lacks
    /// throws KeyNotFoundException. Two different commands map to the same PLACE_16 icon.
    /// </summary>
    static class AddCommandIds
    {
        // Build-in tool icons    
        public static Dictionary<Guid, string> BuiltInToolIcons = new Dictionary<Guid, string>() 
        { 
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Add.Guid, "ADD_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Reload.Guid, "RELOAD_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Unload.Guid, "UNLOAD_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Remove.Guid, "REMOVE_16" },
            { new Guid("4FE882D9-62B5-463B-B810-708C8B0D9BD7") /* SavePosition */, "SAVE_POSITION_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.ManageWorksets.Guid, "MANAGE_WORKSET_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Import.Guid, "IMPORT_16" },
            { new Guid("CC128D04-9E81-4F96-B8C4-FC78D0282A37") /* LocatedIn */, "LOCATED_IN_16" },
            { new Guid("79ED303B-9AD6-4731-9EE0-CFF09BB6E02A") /* SaveMarkups */, "SAVE_MARKUPS_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.PlaceInstance.Guid, "PLACE_16" },
            { ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show.Guid, "SHOW_16" },
            { new Guid("43D36E69-E40A-4DE8-A9D3-A5FE7B050DAD") /* PlaceInstanceInProject */, "PLACE_16" },
            { new Guid("EF776C9A-EC5D-4B9D-AF90-22209F1D20E3") /* UnloadAndMarkDirty */, "UNLOAD_MAIN_16" }
        };
    }

    /// <summary>
    /// A plain value record of a command. ContentToolsUpdateWorker copies its name and the string
    /// form of its id into Add submenu entries.
    /// </summary>
    struct InternalCommand
    {
        public Guid id;
        public string name;
        public bool supportMultiItems;
        public bool executable;

        public InternalCommand(Guid idValue, string nameValue, bool supportMultiItemsValue, bool executableValue)
        {
            id = idValue;
            name = nameValue;
            supportMultiItems = supportMultiItemsValue;
            executable = executableValue;
        }
    }



}
