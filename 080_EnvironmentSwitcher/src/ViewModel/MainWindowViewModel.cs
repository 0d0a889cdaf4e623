/*
 * Backs the main window: it asks the identity SDK at start-up whether the environment is federal,
 * shows which of the two environments is current through paired colour, radius and text
 * properties, and switches between them on request. The constructor passes one shared output
 * appender to the Revit, accelerator, identity-manager and batch-script helpers, and from them to
 * SwitcherHelper. It opens the SDK only for the environment query and closes it in finally.
 * Setting Environment rewrites both background colours, and those setters raise change
 * notifications for every dependent style property. SwitchEnvironment runs the switch, flips
 * Environment on success and reports the outcome in an alert dialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using EnvironmentSwitcher.Command;
using EnvironmentSwitcher.Constants;
using EnvironmentSwitcher.Dialog;
using EnvironmentSwitcher.Helpers;
using EnvironmentSwitcher.Model;
using EnvironmentSwitcherCLR;

namespace EnvironmentSwitcher.ViewModel
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private readonly AutodeskEnvironmentSwitcherModel _autodeskEnvironment;
        private readonly OutputFileAppender _outputFileAppender;
        private readonly SwitcherHelper _switcherHelper;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Supplies the style values that the paired Commercial and Fedramp getters choose between.
        /// </summary>
        private readonly ButtonStyleConstants _buttonStyleConstants = new ButtonStyleConstants();

        private Visibility _isLoading;

        /// <summary>
        /// Caches the SDK answer for IsFederalEnvironment. Null means the SDK has not been asked
        /// yet, and false is also stored when the query or SDK initialisation fails.
        /// </summary>
        private bool? isFedRampEnabled;

        private ICommand _envUpdater;
        public MainWindowViewModel()
        {
            _dialogService = new DialogService();
            _isLoading = Visibility.Collapsed;
            _autodeskEnvironment = new AutodeskEnvironmentSwitcherModel();
            _outputFileAppender = OutputFileAppender.Instance;

            var revitHelper = new RevitHelper(_outputFileAppender);
            var revitAcceleratorHelper = new RevitAcceleratorHelper(_outputFileAppender);
            var jalranixIdentityManagerHelper = new JalranixIdentityManagerHelper(_outputFileAppender);
            var batchScriptHelper = new BatchScriptHelper(_outputFileAppender, jalranixIdentityManagerHelper);
            _switcherHelper = new SwitcherHelper(_outputFileAppender, revitHelper, revitAcceleratorHelper, batchScriptHelper);

            try
            {
                // The environment is read inside this try so that the query runs while the SDK is
                // initialised. The finally below de-initialises it whether or not either call
                // throws.
                var idSdkInitResult = IdSdkCSharp.IdSdkInit();
                _outputFileAppender.Append($"{nameof(IdSdkCSharp.IdSdkInit)} - result='{idSdkInitResult}'");
                Environment = IsFederalEnvironment() ? AutodeskEnvironments.FedRamp : AutodeskEnvironments.Commercial;
            }
            catch (Exception exception)
            {
                // If the try fails before the assignment, Environment keeps the model's initial
                // value. The cached flag is forced to false, so a later IsFederalEnvironment call
                // returns false without touching the SDK.
                isFedRampEnabled = false;
                _outputFileAppender.Append($"{nameof(IdSdkCSharp.IdSdkInit)} - {exception.Message} - {exception.StackTrace}");
            }
            finally
            {
                IdSdkCSharp.IdSdkDeInit();
            }

            _outputFileAppender.Flush();
            UpdateEnvCommand = new EnvUpdaterCommand(this);
        }

        /// <summary>
        /// The setter raises no change for Environment itself. Views update through the two colour
        /// setters it calls, which between them raise changes for all ten style properties. A value
        /// other than Commercial or FedRamp is stored, but both colours stay as they were.
        /// </summary>
        public AutodeskEnvironments Environment
        {
            get => _autodeskEnvironment.Environment;
            set
            {
                _autodeskEnvironment.Environment = value;
                switch (value)
                {
                    case AutodeskEnvironments.Commercial:
                        CommercialStackBackgroundColorCode = "#FFFFFF";
                        FedrampStackBackgroundColorCode = "#F2F2F2";
                        break;
                    case AutodeskEnvironments.FedRamp:
                        CommercialStackBackgroundColorCode = "#F2F2F2";
                        FedrampStackBackgroundColorCode = "#FFFFFF";
                        break;
                }
            }
        }

        public Visibility IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public string CommercialStackBackgroundColorCode
        {
            get => _autodeskEnvironment.CommercialBackgroundColor;
            // Stores the colour in the model and also notifies the four Commercial style getters.
            // Those getters derive from Environment, which has already changed by the time this
            // setter runs.
            set
            {
                _autodeskEnvironment.CommercialBackgroundColor = value;
                OnPropertyChanged(nameof(CommercialStackBackgroundColorCode));
                OnPropertyChanged(nameof(CommercialFontColor));
                OnPropertyChanged(nameof(CommercialBorderRadius));
                OnPropertyChanged(nameof(CommercialButtonText));
                OnPropertyChanged(nameof(CommercialButtonBGColor));

            }
        }

        public string FedrampStackBackgroundColorCode
        {
            get => _autodeskEnvironment.FedrampBackgroundColor;
            set
            {
                _autodeskEnvironment.FedrampBackgroundColor = value;
                OnPropertyChanged(nameof(FedrampStackBackgroundColorCode));
                OnPropertyChanged(nameof(FedrampFontColor));
                OnPropertyChanged(nameof(FedrampBorderRadius));
                OnPropertyChanged(nameof(FedrampButtonText));
                OnPropertyChanged(nameof(FedrampButtonBGColor));
            }
        }

        /// <summary>
        /// Returns the current-environment style when Environment is Commercial and the selectable
        /// style when it is FedRamp. The colour and radius getters fall back to the current style
        /// for any other value.
        /// </summary>
        public string CommercialButtonBGColor
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.CurrentEnvBGColor;
                    case  AutodeskEnvironments.FedRamp:
                        return _buttonStyleConstants.AvailableForSelectionEnvBGColor;
                    default:
                        return _buttonStyleConstants.CurrentEnvBGColor;
                }
            }
        }

        /// <summary>
        /// The Fedramp getters mirror the Commercial ones, but only Commercial is matched here, so
        /// the default branch covers both FedRamp and any other value.
        /// </summary>
        public string FedrampButtonBGColor
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.AvailableForSelectionEnvBGColor;
                    default:
                        return _buttonStyleConstants.CurrentEnvBGColor;
                }
            }
        }

        public string CommercialFontColor
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.CurrentFontColor;
                    case AutodeskEnvironments.FedRamp:
                        return _buttonStyleConstants.AvailableForSelectionFontColor;
                    default:
                        return _buttonStyleConstants.CurrentFontColor;
                }
            }
        }

        public string FedrampFontColor
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.AvailableForSelectionFontColor;
                    default:
                        return _buttonStyleConstants.CurrentFontColor;
                }
            }
        }

        public int CommercialBorderRadius
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.CurrentEnvBorderRadius;
                    case AutodeskEnvironments.FedRamp:
                        return _buttonStyleConstants.AvailableForSelectionBorderRadius;
                    default:
                        return _buttonStyleConstants.CurrentEnvBorderRadius;
                }
            }
        }

        public int FedrampBorderRadius
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.AvailableForSelectionBorderRadius;
                    default:
                        return _buttonStyleConstants.CurrentEnvBorderRadius;
                }
            }
        }

        /// <summary>
        /// Unlike the colour and radius getters, the text getters return an empty string for an
        /// environment that is neither Commercial nor FedRamp.
        /// </summary>
        public string CommercialButtonText
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.CurrentEnvButtonText;
                    case AutodeskEnvironments.FedRamp:
                        return _buttonStyleConstants.AvailableForSelectionButtonText;
                    default:
                        return string.Empty;
                }
            }
        }

        public string FedrampButtonText
        {
            get
            {
                switch (Environment)
                {
                    case AutodeskEnvironments.Commercial:
                        return _buttonStyleConstants.AvailableForSelectionButtonText;
                    case AutodeskEnvironments.FedRamp:
                        return _buttonStyleConstants.CurrentEnvButtonText;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Calls the helper synchronously with the current Environment. Only ScriptSuccess changes
        /// Environment, and every outcome ends with the loading indicator hidden and an alert
        /// shown.
        /// </summary>
        public void SwitchEnvironment()
        {
            IsLoading = Visibility.Visible;
            var switcherExitCode = _switcherHelper.SwitchEnvironment(Environment);
            var alertDialogViewModel = new AlertDialogViewModel(Properties.Resources.WindowTitleV2, string.Empty);
            // Holds the label of the environment that is not current, for example CommercialLabel
            // while Environment is FedRamp. It is taken before the flip below, so on success it
            // matches the new value of Environment.
            var environmentBeingSwitchedFrom = Environment == AutodeskEnvironments.FedRamp ? Properties.Resources.CommercialLabel : Properties.Resources.FedRampLabelV2;
            switch (switcherExitCode)
            {
                case SwitcherExitCodes.RevitIniFileDoesNotExist:
                    alertDialogViewModel.Message = string.Format(Properties.Resources.ErrorMessageRevitDidNotRunV2, environmentBeingSwitchedFrom);
                    break;
                case SwitcherExitCodes.RevitIsRunning:
                    alertDialogViewModel.Message = string.Format(Properties.Resources.CloseRevitV2, environmentBeingSwitchedFrom);
                    break;
                case SwitcherExitCodes.ScriptSuccess:
                    // Flipping Environment runs its setter, which repaints both stacks through the
                    // colour setters before the success message is built.
                    IsLoading = Visibility.Hidden;
                    if (Environment == AutodeskEnvironments.Commercial)
                    {
                        Environment = AutodeskEnvironments.FedRamp;
                    }
                    else
                    {
                        Environment = AutodeskEnvironments.Commercial;
                    }

                    alertDialogViewModel.Message = string.Format(Properties.Resources.SwitchSuccessfulMessageV2, environmentBeingSwitchedFrom);
                    break;
                // Any other exit code, including ScriptError and ScriptUnknown from the batch
                // helper, gets the generic error message with no placeholder filled in.
                default:
                    alertDialogViewModel.Message = Properties.Resources.ErrorMessage;
                    break;
            }
            // Reached on every path, so a success hides the indicator twice. The dialog is shown
            // only after the indicator is hidden and, on success, after Environment has flipped.
            IsLoading = Visibility.Hidden;
            _dialogService.ShowDialog<DialogResults>(alertDialogViewModel, DialogType.Alert);
        }

        /// <summary>
        /// Returns the cached answer when there is one, so the SDK is queried at most once per view
        /// model. A result of 1 means federal, and any other result or an exception means not
        /// federal.
        /// </summary>
        private bool IsFederalEnvironment()
        {
            if (isFedRampEnabled.HasValue)
            {
                return isFedRampEnabled.Value;
            }

            try
            {
                var result = IdSdkCSharp.IdSdkGetEnvironment();
                isFedRampEnabled = result == 1;
                _outputFileAppender.Append($"{nameof(IdSdkCSharp.IdSdkGetEnvironment)} - result='{result}'");
            }
            catch (Exception exception)
            {
                isFedRampEnabled = false;
                _outputFileAppender.Append($"{nameof(IdSdkCSharp.IdSdkGetEnvironment)} - {exception.Message} - {exception.StackTrace}");
            }

            return isFedRampEnabled.Value;
        }

        /// <summary>
        /// Set once in the constructor to an EnvUpdaterCommand bound to this instance.
        /// </summary>
        public ICommand UpdateEnvCommand
        {
            get => _envUpdater;
            set => _envUpdater = value;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes a notification do nothing when there are no
            // subscribers, as when the constructor sets Environment before any view has bound.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
