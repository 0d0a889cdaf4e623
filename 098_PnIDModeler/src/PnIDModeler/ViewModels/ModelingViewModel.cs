using System.ComponentModel;
using System.Windows.Input;
using PnIDModeler.Models;
using RelayCommand = UserInterfaceUtility.MVVM.RelayCommand<object>;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Base of the pane's pages and panels. A page asks for navigation by raising PropertyChanged
    /// with the name of the move ("MoveToNextScreen", ...); the selection is the current document's
    /// context, shared by every page.
    /// </summary>
    public abstract class ModelingViewModel : INotifyPropertyChanged
    {
        protected ModelingViewModel()
        {
            NextScreenCommand = new RelayCommand(MoveToNextScreen);
        }

        /// <summary>
        /// Runs MoveToNextScreen.
        /// </summary>
        public ICommand NextScreenCommand { get; set; }

        public abstract void MoveToNextScreen(object obj);
        public abstract void MoveToHomeScreen(object obj);
        public abstract void MoveToLinesScreen(object obj);

        /// <summary>
        /// Re-reads what the page shows from the context.
        /// </summary>
        public abstract void InvalidateView();

        /// <summary>
        /// The current document's project; null without a context.
        /// </summary>
        public CloudDocProject SelectedProject
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                return context == null ? null : context.SelectedProject;
            }
            set
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;
                context.SelectedProject = value;
                RaisePropertyChanged("SelectedProject");
                RaisePropertyChanged("ProjectName");
            }
        }

        /// <summary>
        /// The selected project's name; empty without one.
        /// </summary>
        public string ProjectName
        {
            get { return SelectedProject == null ? string.Empty : SelectedProject.Name; }
        }

        /// <summary>
        /// The drawing selected in the current document's context.
        /// </summary>
        public DrawingInfoViewModel SelectedDrawing
        {
            get
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                return context == null ? null : context.SelectedDrawing;
            }
            set
            {
                PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;
                context.SelectedDrawing = value;
                RaisePropertyChanged("SelectedDrawing");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
