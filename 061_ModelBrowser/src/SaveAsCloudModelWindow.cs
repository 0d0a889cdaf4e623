using System;
using Autodesk.UI.Windows;
using ModelBrowser.Journal;

namespace ModelBrowser
{
    /// <summary>
    /// Where to save a model in the cloud: the home page's save-as view, whose OK or Cancel (HostApp.saveAsDialogOnOK,
    /// saveAsDialogOnCancel) fills the chosen hub, region, project, folder and name and closes the window.
    /// </summary>
    public class SaveAsCloudModelWindow : ChildWindow
    {
        public SaveAsCloudModelBrowser browser;

        public SaveAsCloudModelWindow(IntPtr parent, string modelName)
        {
            Name = "SaveAsCloudModelWindow";
            Title = Properties.Resources.String_Revit_SaveAsCloudModelDialogTitle;
            Width = 800;
            Height = 600;
            ModelName = modelName;
            SetParent(parent);
            browser = new SaveAsCloudModelBrowser();
            browser.RegisterHostObjects += (sender, args) => args.RegisterHostObject("hostApp", new HostApp(browser));
            browser.Address = AddressHelper.GetHomePageUrl() + "#/SaveAs/" + Uri.EscapeDataString(modelName);
            Content = browser;
        }

        public string AccountId { get; set; }
        public string Region { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string FolderId { get; set; }
        public string ModelName { get; set; }
    }
}
