/*
 * Abstract base for view models that open a project. It binds a next-screen command and a help
 * command to abstract handlers that derived classes supply, and it raises property-change
 * notifications for WPF bindings.
 */
using System.ComponentModel;
using System.Windows.Input;
using P360RelayCommand = UserInterfaceUtility.MVVM.RelayCommand<object>;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract class P360OpenProjectViewModel : INotifyPropertyChanged
    {
        #region Commands
        private ICommand _NextScreenCommand;
        public ICommand NextScreenCommand
        {
            get { return _NextScreenCommand; }
            // This setter raises no PropertyChanged, so a command swapped in after binding is not
            // seen by bound controls.
            set
            {
                _NextScreenCommand = value;
            }
        }

        private ICommand _HelpCommand;
        public ICommand HelpCommand
        {
            get { return _HelpCommand; }
            set { _HelpCommand = value; }
        }
        #endregion

        #region Constructor

        public P360OpenProjectViewModel()
        {
            // Each command wraps a delegate to an abstract handler, so a derived class only needs
            // to implement the handler. The handlers are not called here.
            this.NextScreenCommand = new P360RelayCommand(MoveToNextScreen);
            this.HelpCommand = new P360RelayCommand(HelpInvoked);
        }
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Receives the command parameter passed in from the binding, which may be null.
        /// </summary>
        public abstract void MoveToNextScreen(object obj);
        public abstract void HelpInvoked(object obj);

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
