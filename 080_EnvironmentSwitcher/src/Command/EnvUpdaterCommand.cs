/*
 * Turns a button's string command parameter into an environment switch on the shared
 * MainWindowViewModel. Execute acts only when the requested environment differs from the view
 * model's current Environment, so pressing the button for the environment already in use does
 * nothing. CanExecute is constantly true.
 */
using System;
using System.Windows.Input;
using EnvironmentSwitcher.Constants;
using EnvironmentSwitcher.ViewModel;

namespace EnvironmentSwitcher.Command
{
    public class EnvUpdaterCommand: ICommand
    {
        private readonly MainWindowViewModel _mainWindowViewModel;

        public EnvUpdaterCommand(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A null parameter throws here. Any string other than the two cases below falls
            // through the switch and does nothing.
            var param = parameter.ToString();
            switch (param)
            {
                case "toCommercial":
                    // SwitchEnvironment is given no target, so this guard is what stops a repeat
                    // press from switching away.
                    if (_mainWindowViewModel.Environment != AutodeskEnvironments.Commercial)
                    {
                        _mainWindowViewModel.SwitchEnvironment();
                    }

                    break;
                case "toFedramp":
                    if (_mainWindowViewModel.Environment != AutodeskEnvironments.FedRamp)
                    {
                        _mainWindowViewModel.SwitchEnvironment();
                    }
                    break;
            }
        }

        public void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
