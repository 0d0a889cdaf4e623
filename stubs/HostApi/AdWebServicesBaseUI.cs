// Stand-in for the host's API: the host's sign-in dialog. No sign-in service runs here: the dialog is
// answered as cancelled, and the user stays signed out.
using System;

namespace Autodesk.Revit
{
    public class AdWebServicesBaseUI
    {
        private static readonly AdWebServicesBaseUI s_instance = new AdWebServicesBaseUI();

        public static AdWebServicesBaseUI GetInstance() => s_instance;

        public bool IsLoggedIn() => AdWebServicesBase.GetInstance().IsLoggedIn();

        public bool Login()
        {
            Console.WriteLine("[sign-in dialog] cancelled");
            return AdWebServicesBase.GetInstance().IsLoggedIn() && !AdWebServicesBase.GetInstance().IsLoginExpired();
        }
    }
}
