/*
 * Builds the full list of browser nodes for a family: one node for each Revit structural section
 * shape except Other and Any. Each node gets the contour drawing stored in the WPF resource
 * dictionary under the shape's enum name. The family's current shape is marked active and
 * selected, and the list is kept in m_all, which subclasses reach through All.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;

namespace SectionProperties
{
    public class BrowserNodeGenerator
    {
        protected ObservableCollection<BrowserNode> All
        {
            get { return m_all; }
        }

        private ObservableCollection<BrowserNode> m_all;

        public ObservableCollection<BrowserNode> Generate(Document doc, ElementId familyId,
            System.Windows.ResourceDictionary resources)
        {
            // Returns null without building anything when the document is null or the id does not
            // resolve to a Family.
            if (null == doc)
                return null;

            Family family = doc.GetElement(familyId) as Family;
            if (null == family)
                return null;

            m_all = new SortableObservableCollection<BrowserNode>();
            StructuralSectionShape[] shapes =
                (StructuralSectionShape[])Enum.GetValues(typeof(StructuralSectionShape));
            foreach (StructuralSectionShape sectionType in shapes)
            {
                if (StructuralSectionShape.Other != sectionType && StructuralSectionShape.Any != sectionType)
                {
                    String displayLabel = sectionType.ToString();
                    System.Windows.Shapes.Path path = (System.Windows.Shapes.Path)resources[displayLabel];

                    BrowserNode node = new BrowserNode(sectionType,path);
                    // Only the node matching the family's current shape starts out Active and
                    // Selected.
                    if (sectionType == family.StructuralSectionShape)
                    {
                        node.Active = true;
                        node.Selected = true;
                    }
                    m_all.Add(node);
                }
            }

            return m_all;
        }
    }
}
