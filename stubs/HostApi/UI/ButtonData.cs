// Stand-in for the host's API: what an add-in gives to create a button; its images are kept as objects so the type loads without WPF.
namespace Autodesk.Revit.UI
{
    public abstract class ButtonData : RibbonItemData
    {
        private object m_image;
        private object m_largeImage;

        protected ButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)m_image; set => m_image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)m_largeImage; set => m_largeImage = value; }
    }
}
