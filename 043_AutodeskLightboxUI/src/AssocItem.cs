/*
 * Plain bindable record for one element's association: its name, selectable rules, a selected-rule
 * count and a validity flag.
 */
using Autodesk.LightboxUI.Properties;
using System.Collections.ObjectModel;

namespace Autodesk.LightboxUI
{
    public class AssocItem
    {
        public string ElemName { get; set; }

        public ObservableCollection<RuleItem> RulesList { get; set; }

        public int SelectedRulesNo { get; set; }

        public string AutoIdx { get; set; }

        public string AssocWithElem
        {
            get
            {
                // A null ElemName leaves only the localized prefix and a trailing space.
                return Autodesk.LightboxUI.Properties.Resources.String_AssociationWith + " " + ElemName;
            }
        }

        public bool IsValid { get; set; }
    }
}
