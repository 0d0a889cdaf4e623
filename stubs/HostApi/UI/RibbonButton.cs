// Stand-in for the host's API: a button on a ribbon panel; its images are kept as objects so the type loads without WPF.
namespace Autodesk.Revit.UI
{
    public class RibbonButton : RibbonItem
    {
        private object m_image;
        private object m_largeImage;

        internal RibbonButton(ButtonData data) : base(data)
        {
            ItemText = data.Text;
            m_image = data.Image;
            m_largeImage = data.LargeImage;
        }

        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)m_image; set => m_image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)m_largeImage; set => m_largeImage = value; }
    }
}
