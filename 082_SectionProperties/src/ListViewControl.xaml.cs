using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace SectionProperties
{
    /// <summary>
    /// The browser's list of section shapes: the nodes that pass the filters, in name order, with the
    /// search keyword highlighted, and the selected node that the preview shows.
    /// </summary>
    public partial class ListViewControl : UserControl
    {
        private readonly BrowserNodeGenerator m_generator;
        private ObservableCollection<BrowserNode> m_all = new ObservableCollection<BrowserNode>();

        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(ListViewControl));

        public static readonly DependencyProperty SelectedNodeProperty =
            DependencyProperty.Register("SelectedNode", typeof(BrowserNode), typeof(ListViewControl));

        public ListViewControl(BrowserNodeGenerator generator)
        {
            m_generator = generator;
            InitializeComponent();
        }

        /// <summary>The keyword that the list highlights.</summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        /// <summary>The shape that the preview shows.</summary>
        public BrowserNode SelectedNode
        {
            get { return (BrowserNode)GetValue(SelectedNodeProperty); }
            set { SetValue(SelectedNodeProperty, value); }
        }

        public SortableObservableCollection<BrowserNode> FilteredNodes { get; } = new SortableObservableCollection<BrowserNode>();

        /// <summary>Lists the shapes for the family, with the family's current shape selected.</summary>
        public void Update(Document doc, ElementId familyId)
        {
            m_all = m_generator.Generate(doc, familyId, Resources) ?? new ObservableCollection<BrowserNode>();
            BrowserNode.filterImpl(m_all, FilteredNodes);
            BrowserListView.SelectedItem = m_all.FirstOrDefault(node => node.Selected);
            if (BrowserListView.SelectedItem != null)
            {
                BrowserListView.ScrollIntoView(BrowserListView.SelectedItem);
            }
        }

        /// <summary>Shows only the shapes whose names contain the keyword; an empty keyword shows them all.</summary>
        public void OnSearch(string name)
        {
            BrowserNodeFilterManager.Current.UpdateBrowserNodeNameFilter(name);
            BrowserNode.filterImpl(m_all, FilteredNodes);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (BrowserNode node in m_all)
            {
                node.Selected = node == BrowserListView.SelectedItem;
            }
            SelectedNode = BrowserListView.SelectedItem as BrowserNode;
        }
    }
}
