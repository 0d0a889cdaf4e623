/*
 * A WPF-bindable node for one Revit structural section shape. It holds the shape type, a trimmed
 * name and a contour path, plus Active and Selected dependency properties. A copy constructor
 * duplicates the public properties through reflection. The static filterImpl brings a filtered,
 * name-sorted collection into line with a source collection, using the filter held by
 * BrowserNodeFilterManager.Current. It reports whether anything changed, and shares a removal list
 * and a name comparer that are created on first use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Shapes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;

namespace SectionProperties
{
    public class BrowserNode : DependencyObject
    {
        public BrowserNode(StructuralSectionShape type, Path contour)
        {
            Type = type;
            // The shape's label text goes through the Name setter, so it is stored trimmed.
            Name = LabelUtils.GetStructuralSectionShapeName(type);
            Contour = contour;
        }

        public BrowserNode(BrowserNode other)
        {
            // Each public property with a setter is read from other and written to this through
            // its own accessors, so Name is trimmed again on the way in.
            PropertyInfo[] props = other.GetType().GetProperties();
            foreach (PropertyInfo pi in props)
            {
                Type type = pi.PropertyType;
                if (pi.CanWrite)
                {
                    var getVal = other.GetType().InvokeMember(pi.Name, BindingFlags.GetProperty, null, other, null);
                    other.GetType().InvokeMember(pi.Name, BindingFlags.SetProperty, null, this, new Object[] { getVal });
                }
            }
        }

        public StructuralSectionShape Type { get; set; }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The value must not be null, because it is trimmed straight after assignment.
                _name = value;
                _name = _name.Trim();
            }
        }
        public string DisplayName { get { return Name; } }
        public Path Contour { get; set; }


        

        /// <summary>
        /// A node never reports edit mode.
        /// </summary>
        public bool IsInEditMode { get { return false; } }

        /// <summary>
        /// Changes to Active request a re-render, and bindings to it are two-way unless a binding
        /// says otherwise.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty = DependencyProperty.Register("Active", typeof(bool),
                    typeof(BrowserNode),
                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool Active
        {
            get { return (bool)GetValue(ActiveProperty); }
            set { SetValue(ActiveProperty, value); }
        }


        /// <summary>
        /// Changes to Selected request a new measure pass, and bindings to it default to two-way.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool),
            typeof(BrowserNode),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Docuemnt hash code applicable to this node.
        /// </summary>
        public int DocHashCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds nodes to drop from filteredNodes, because removing them while enumerating that
        /// collection would break the enumerator. It is cleared after use, so it starts each call
        /// empty.
        /// </summary>
        private static List<BrowserNode> m_removeHelper;

        private static List<BrowserNode> RemoveHelper
        {
            get
            {
                if (m_removeHelper == null)
                {
                    m_removeHelper = new List<BrowserNode>();
                }

                return m_removeHelper;
            }
        }
        private static SimpleRevitNameComparer m_comp;
        public static SimpleRevitNameComparer Comp
        {
            get
            {
                if (m_comp == null)
                {
                    m_comp = new SimpleRevitNameComparer();
                }

                return m_comp;
            }
        }
        /// <summary>
        /// Returns true when filteredNodes was cleared, lost or gained a node, or when Sort
        /// reported true.
        /// </summary>
        public static bool filterImpl(System.Collections.ObjectModel.Collection<BrowserNode> from,
            SortableObservableCollection<BrowserNode> filteredNodes)
        {
            bool ret = false;
            // With no active filter, nothing passes, so the filtered list is emptied.
            if (null == BrowserNodeFilterManager.Current)
            {
                if (filteredNodes.Count > 0)
                {
                    filteredNodes.Clear();
                    ret = true;
                }
            }
            else
            {
                // The first pass drops nodes that are no longer in the source collection.
                foreach (BrowserNode node in filteredNodes)
                {
                    if (from.Contains(node) == false)
                    {
                        RemoveHelper.Add(node);
                    }
                }

                if (RemoveHelper.Count > 0)
                {
                    ret = true;
                    foreach (BrowserNode node in RemoveHelper)
                    {
                        filteredNodes.Remove(node);
                    }

                    RemoveHelper.Clear();
                }

                if (filteredNodes.Sort(x => x.Name, Comp))
                {
                    ret = true;
                }

                // The second pass adds nodes that pass and are absent, and removes nodes that
                // fail. For example, filtered {A, C} against source {A, B}, with every node
                // passing, becomes {A, B}.
                foreach (BrowserNode node in from)
                {
                    BrowserNode n = node;
                    if (n != null)
                    {
                        if (BrowserNodeFilterManager.Current.PassFilters(node))
                        {
                            if (filteredNodes.Contains(n) == false)
                            {
                                filteredNodes.Add(n);
                                ret = true;
                            }
                        }
                        else
                        {
                            if (filteredNodes.Remove(n))
                            {
                                ret = true;
                            }
                        }
                    }
                }


                // Newly added nodes sit at the end, so the list is sorted by Name again.
                if (filteredNodes.Sort(x => x.Name, Comp))
                {
                    ret = true;
                }
            }
            return ret;
        }
    }
}
