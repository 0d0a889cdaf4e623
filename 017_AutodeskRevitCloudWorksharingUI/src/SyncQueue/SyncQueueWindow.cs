using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.CloudWorksharing.UI.Properties;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.UI.SyncQueue
{
    /// <summary>
    /// Shows the sync queue of the active cloud model: when it last changed, as the queue updates come in.
    /// </summary>
    public class SyncQueueWindow : Window
    {
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
        private string _modelTitle = string.Empty;

        public SyncQueueWindow()
        {
            Title = Properties.Resources.SyncQueueWindowTitle;
            Width = 360;
            Height = 200;
            Content = _text;
        }

        public void ShowWindow(Document document)
        {
            _modelTitle = document?.Title ?? string.Empty;
            _text.Text = _modelTitle;
            Show();
        }

        public void UpdateSyncQueue(Autodesk.C4R.Model.Client.DataContracts.SyncQueue.SyncQueue queue)
        {
            _text.Text = $"{_modelTitle}: {queue.LastUpdated:G}";
        }
    }
}
