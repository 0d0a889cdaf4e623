/*
 * View model for an error screen shown while opening a project. The selected ErrType decides which
 * action button text and which warning the view shows. Its setter re-raises change notifications
 * for both derived properties so bound controls refresh. The two overrides raise property-change
 * events named after themselves, leaving any response to listeners.
 */
using System.Windows;
using System.Windows.Controls;
using PnIDModeler;
using System.Windows.Media.Effects;

using Newtonsoft.Json.Linq;

using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Resources;
using static Autodesk.ProcessPower.ProjectManagerUI.P360OpenProject_ProgressViewModel;
using static Autodesk.ProcessPower.ProjectManagerUI.P360OpenProject_ErrorMessageViewModel;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    class P360OpenProject_ErrorMessageViewModel : P360OpenProjectViewModel
    {
        public enum ErrorType
        {
            None,
            NoHub,
            NoBIMProject,
            NoPermission,
            NoC4REntitlement,
            NoC4PEntitlement
        };

        ErrorType _errType;
        public P360OpenProject_ErrorMessageViewModel() : base()
        {
            // Assigning through the property rather than the field also raises the
            // derived-property notifications during construction.
            ErrType = ErrorType.None;
        }
        public Visibility C4RWarningVisibility
        {
            get
            {
                // Visible only for the NoC4REntitlement case; every other error type, including
                // None, collapses the warning.
                return ErrType == ErrorType.NoC4REntitlement ? Visibility.Visible : Visibility.Collapsed;
            }
        }
       
        public ErrorType ErrType {
            get
            {
                return _errType;
            }
            set
            {
                _errType = value;
                // ButtonText and C4RWarningVisibility have no setters, so these notifications are
                // their only way to update bindings.
                RaisePropertyChanged(nameof(ButtonText));
                RaisePropertyChanged(nameof(C4RWarningVisibility));
            }
        } 

        public string ButtonText
        {
            get
            {
                if (ErrType == ErrorType.NoPermission)
                    return ResourceMain.ErrorMSGJoinProject;

                if (ErrType == ErrorType.NoC4REntitlement || ErrType == ErrorType.NoC4PEntitlement)
                   return ResourceMain.Close; 

                // Reached for None, NoHub and NoBIMProject.
                return ResourceMain.ErrorMSGLearnMore;
            }
        }
        string _ErrorHeading;

        public string ErrorHeading
        {
            get => _ErrorHeading;
            set
            {
                _ErrorHeading = value;
                RaisePropertyChanged(nameof(ErrorHeading));
            }
        }
        string _ErrorDetail;

        public string ErrorDetail
        {
            get => _ErrorDetail;
            set
            {
                _ErrorDetail = value;
                RaisePropertyChanged(nameof(ErrorDetail));
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            // Nothing navigates here; a subscriber must watch for this event name.
            RaisePropertyChanged(nameof(MoveToNextScreen));
        }
        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged(nameof(HelpInvoked));
        }

      
    }
}
