/*
 * Opens the user's gallery on the rendering website once the user is signed in to the web
 * services, prompting for login when there is no session or it has expired. The session is checked
 * again after the prompt, so a Login that returns true without leaving a live session still fails.
 * The Result reflects only whether RenderServiceEntry.Go2MyGallery reported success.
 */
using System.Windows;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.SPD;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.RaaS.RevitAddin
{
    public class Go2MyGalleryCommand
    {
        public Result Execute()
        {
            // JALRANIX login
            AdWebServicesBase adInstance = AdWebServicesBase.GetInstance();
            AdWebServicesBaseUI aduiInstance = AdWebServicesBaseUI.GetInstance();
            if ((!adInstance.IsLoggedIn()) || (adInstance.IsLoginExpired()))
            {
                if (!aduiInstance.Login())
                {
                    return Result.Failed;
                }
            }

            // if not login, return
            if ((!adInstance.IsLoggedIn()) || (adInstance.IsLoginExpired()))
            {
                return Result.Failed;
            }

            // launch and navigate to my gallery at the rendering website
            bool ret = RenderServiceEntry.Go2MyGallery();
            if (ret)
            {
                return Result.Succeeded;
            }
            else
            {
                return Result.Failed;
            }
        }
    }
}
