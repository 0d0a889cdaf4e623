/*
 * Error notification whose Head and Description bind through DataContext set to the dialog itself.
 * It also shows clickable links built from HyperLinkData items.
 */
namespace SharedViews
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// Interaction logic for ErrorNotificationDialog.xaml
    /// </summary>
    public partial class ErrorNotificationDialog : NotificationDialog
    {
        #region public properties
        public string Description { get; set; }

        public string Head { get; set; }
        #endregion
        List<SharedViewHyperlink> links = new List<SharedViewHyperlink>();

        public ErrorNotificationDialog()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// A null list is ignored. Each call appends to the existing links, so calling it twice
        /// shows both sets.
        /// </summary>
        public void setLinkDataList(List<HyperLinkData> linkDataList)
        {
            if (linkDataList == null)
            {
                return;
            }

            foreach (var item in linkDataList)
            {
                links.Add(new SharedViewHyperlink(item.DisplayText, item.OnClick));
            }
        }
        /// <summary>
        /// Returns the same list instance that setLinkDataList fills.
        /// </summary>
        public List<SharedViewHyperlink> LinkList { get { return links; } }
    }
}
