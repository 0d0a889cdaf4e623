using System.Collections.ObjectModel;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The viewer's first panel: the line groups of the selected drawing. Choosing a line and
    /// moving on opens its parts list.
    /// </summary>
    public class LineSelectionViewModel : ModelingViewModel
    {
        /// <summary>
        /// The selected drawing's lines, from the context's cache or fetched into it. Setting null
        /// makes the next read take them afresh.
        /// </summary>
        public ObservableCollection<LineInfoViewModel> LineCollection
        {
            get
            {
                if (_LineCollection != null)
                    return _LineCollection;

                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null || context.SelectedProject == null || context.SelectedDrawing == null)
                    return null;

                PnIDKey key = new PnIDKey(context.SelectedProject.Id, context.SelectedDrawing.DrawingId);
                ObservableCollection<LineInfoViewModel> lines = context.getLineInfoList(key);
                if (lines == null)
                    lines = context.createLineInfoListCache(context.SelectedProject.Region, key);
                return lines;
            }
            set
            {
                _LineCollection = value;
                RaisePropertyChanged("LineCollection");
            }
        }

        public ObservableCollection<LineInfoViewModelExporter> LineCollectionExporter
        {
            get
            {
                ObservableCollection<LineInfoViewModelExporter> exporters = new ObservableCollection<LineInfoViewModelExporter>();
                ObservableCollection<LineInfoViewModel> lines = LineCollection;
                if (lines != null)
                {
                    foreach (LineInfoViewModel line in lines)
                        exporters.Add(new LineInfoViewModelExporter(line));
                }
                return exporters;
            }
        }

        /// <summary>
        /// The selection lives on the shared context; the viewer hands it on to the parts list.
        /// </summary>
        public LineInfoViewModel SelectedLine
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                return context == null ? null : context.SelectedLineInfo;
            }
            set
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;
                context.SelectedLineInfo = value;
                RaisePropertyChanged("SelectedLine");
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            // The viewer listens for this name and opens the parts list of the selected line.
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void MoveToHomeScreen(object obj)
        {
        }

        public override void MoveToLinesScreen(object obj)
        {
        }

        public override void InvalidateView()
        {
            ObservableCollection<LineInfoViewModel> lines = LineCollection;
            if (lines == null)
                return;
            foreach (LineInfoViewModel line in lines)
                line.InvalidateView();
        }

        private ObservableCollection<LineInfoViewModel> _LineCollection;
    }
}
