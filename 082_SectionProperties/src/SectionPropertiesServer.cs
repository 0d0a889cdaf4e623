/*
 * Connects to Revit's structural sections external service so that editing a family's section
 * shape opens the SectionPropertiesBrowser dialog. The Get methods give Revit the server's fixed
 * identity and the service it implements. StructuralSectionsUpdate finds a family among the
 * current elements and shows the dialog for it. On OK it writes the chosen shape to each current
 * family inside one transaction.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.UI;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace SectionProperties
{
    internal class SectionPropertiesServer : IStructuralSectionsServer
    {
        /// <summary>
        /// An H prefix is added to this value to form the contextual help id, giving
        /// "HSTRUCTURAL_SECTION_SHAPE".
        /// </summary>
        static readonly string REVIT_COMMAND_ID = "STRUCTURAL_SECTION_SHAPE"; // do not localize
        public Boolean Test { get; set; }

        // The following method provides GUID for the external server.
        public Guid GetServerId()
        {
            // ServerApp registers and activates the server under this id.
            return new Guid("1B91CE46-DDB4-44EC-A942-D45EFADDE353");
        }

        // The following method provides ID for the service that is implemented by the external server.
        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.StructuralSectionsService;
        }

        // The following method provides human readable name for the external server.
        public String GetName()
        {
            return "SectionTypeParameterServer";
        }

        // The following method provides info about vendor who implemented this external server.
        public String GetVendor()
        {
            return "www.vendor.example";
        }

        // The following method provides human readable description for the external server.
        public String GetDescription()
        {
            return "Provides implementation for Section Type parameters";
        }

        // The following method provides info about vendor ID
        public String GetVendorId()
        {
            return "VNDR";
        }

        public bool StructuralSectionsUpdate(StructuralSectionsServiceData data)
        {
            ObservableCollection<BrowserNode> nodes = new ObservableCollection<BrowserNode>();

            ElementId wireDiameterId = ElementId.InvalidElementId;
            StructuralSectionShape shape = StructuralSectionShape.Other;
            // Takes the first Family whose shape is not Other and keeps its id in wireDiameterId.
            // If every family's shape is Other, no dialog is shown.
            foreach (ElementId applicableId in data.GetCurrentElements())
            {
                Family applicable = data.Document.GetElement(applicableId) as Family;
                if (applicable != null)
                {
                    wireDiameterId = applicableId;
                    shape = applicable.StructuralSectionShape;
                    if (shape != StructuralSectionShape.Other)
                        break;
                }
            }
            if (shape != StructuralSectionShape.Other)
            {
                SectionPropertiesBrowser browser = new SectionPropertiesBrowser(string.Format("H{0}", REVIT_COMMAND_ID));
                UIApplication app = new UIApplication(data.Document.Application);
                // Parenting the dialog to Revit's main window ties the modal dialog to it.
                browser.SetParent(app.MainWindowHandle);
                browser.Update(data.Document, wireDiameterId);
                browser.ShowDialog();
                bool? dialogResult = browser.DialogResult;

                // Only a true result leads to changes; a false result or no result leaves the
                // document untouched.
                if (dialogResult.HasValue)
                {
                    if (dialogResult.Value && browser.mShapeControl.Content is ListViewControl)
                    {
                        // One transaction covers every current family, so all of them get the same
                        // shape in a single undoable step.
                        Transaction transaction = new Transaction(data.Document, "SetStructuralSectionShape");
                        transaction.Start();
                        foreach (ElementId applicableId in data.GetCurrentElements())
                        {
                            Family applicable = (Family)data.Document.GetElement(applicableId);
                            if (applicable != null)
                            {
                                // The value written is the Type of the list's selected node, the
                                // same for each family.
                                applicable.StructuralSectionShape =
                                    ((browser.mShapeControl.Content as ListViewControl).BrowserListView.SelectedItem
                                        as BrowserNode).Type;
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            // Returns true whether or not anything was changed.
            return true;
        }
    }
}
