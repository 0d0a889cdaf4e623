/*
 * Creates the project for a new macro module: Execute calls MacroUtility.CreateProject on the
 * given folder. The view model passes an instance to UIMacroManager.AddModule.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Macros;

namespace Autodesk.Revit.Addin.MacroManagerUI.Utilities
{
    internal class ModuleMaker : IModuleMaker
    {
        private Application _application;

        public ModuleMaker(Application application) 
        {
            _application = application;
        }
        public void Execute(string folder)
        {
            try
            {
                MacroUtility.CreateProject(folder);
            }
            catch(System.Exception e)
            {
                _application.WriteJournalComment("Failed to execute module maker:" + e.Message, true);
            }
        }
    }
}
