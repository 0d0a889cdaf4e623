using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.ProcessPower.P360;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;
using Autodesk;
using Autodesk.Revit;
namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The View Model for the Welcome or Message view.
    /// </summary>
    public class WelcomeOrMessageViewModel : ModelingViewModel
    {
        #region Construction

        /// <summary>
        /// Initialize a new instance of the WelcomeOrMessageViewModel class.
        /// </summary>
        public WelcomeOrMessageViewModel()
        {
            
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the associated project's name.
        /// </summary>
        public string AssociatedProjectName
        {
            get
            {
                string assocProjName = string.Empty;
                if (ClientApp.HostApp != null)
                {
                    assocProjName = ClientApp.HostApp.GetAssociatedProjectName();
                }

                return assocProjName;
            }
        }

        /// <summary>
        /// Write the enabled state of the Open checkout button.
        /// Checkout requires a licensed user; the host app indicates whether an entitlement is available.
        /// </summary>
        public bool HasC4REntitlement
        {
            get
            {
                // Entitlement is reported as true whenever it is not checked: with no web services
                // instance, no logged-in session or an expired one, or a hidden dockable window.
                // Only otherwise is the host asked.
                AdWebServicesBase adwsBase = AdWebServicesBase.GetInstance();
                if (adwsBase == null)
                {
                    // assume it is valid in that case
                    return true;
                }

                // check for logged in and not Session expired
                if (!adwsBase.IsLoggedIn() || adwsBase.IsLoginExpired())
                {
                    // without the user logged in we can't check until they try to run a command, so assume it is valid
                    return true;
                }
                
                if(!ClientApp.HostApp.IsDockableWindowVisible())
                {
                    return true;
                }
                return ClientApp.HostApp.HasEntitlement();
            }
        }


        public Visibility CollapsedIfNoAssociatePrjAndC4R
        {
            get
            {
                // Collapsed only when there is neither an associated project nor an entitlement.
                if (!HasAssociatedProject && !HasC4REntitlement)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Write the background for the open checkout button.
        /// </summary>
        public string ButtonBackground
        {
            get
            {
                // The unchecked cases above also count as entitled, so the button keeps the first
                // colour then.
                return HasC4REntitlement ? "#3179a9" : "#d3d3d3";
            }
        }


        /// <summary>
        /// Write the thumbnail image opacity for the open checkout button.
        /// </summary>
        public string ThumbnailImageOpacity
        {
            get
            {
                // The thumbnail is dimmed to 0.4 opacity without entitlement.
                return HasC4REntitlement ? "1" : "0.4";
            }
        }

        /// <summary>
        /// Write the enabled/visibility state of the connection error text for the checkout button.
        /// This indicates whether a license is available or not.
        /// </summary>
        public Visibility C4REntitlementErrorVisibility
        {
            get
            {
                // The error text is visible exactly when HasC4REntitlement is false.
                return (HasC4REntitlement) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

 
        /// <summary>
        /// Gets the associated project's thumbnail.
        /// </summary>
        public BitmapImage AssociatedProjectImage
        {
            get
            {
                if (HasAssociatedProject && ClientApp.HostApp != null)
                {
                    return ClientApp.HostApp.GetAssociatedProjectImage() as BitmapImage;
                }
                
                return null;
            }
        }
        /// <summary>
        /// Determines if a project is associated with the document.
        /// </summary>
        public bool HasAssociatedProject
        {
            get 
            {
                return ClientApp.HostApp != null && !string.IsNullOrEmpty(ClientApp.HostApp.GetAssociatedPnIdProjectId());
            }
        }
        #endregion
        #region Navigation
        /// <summary>
        /// Moves to the next screen
        /// </summary>
        public override void MoveToNextScreen(object obj)
        {
            // Passes true to the host's open-project dialog. Nothing happens without a host app.
            if (ClientApp.HostApp != null)
            {
                ClientApp.HostApp.invokeOpenProjectDialog(true);
            }
        }

        /// <summary>
        /// Moves to the home screen
        /// </summary>
        public override void MoveToHomeScreen(object obj)
        {
        }

        /// <summary>
        /// Moves to the lines screen
        /// </summary>
        public override void MoveToLinesScreen(object obj)
        {
        }
        #endregion

        /// <summary>
        /// Invalidates the view.
        /// </summary>
        public override async void InvalidateView()
        {
            // Query the entitlement on a background thread.
            await Task.Run(() =>
            {

                // The host is queried on a thread-pool thread and the result is not kept. The
                // getters raised below query entitlement again when they are read. Because the
                // method is async void, exceptions here do not reach the caller.
                return ClientApp.HostApp.HasEntitlement();
            });
            
            // These notifications are raised only after the background query completes, on the
            // context captured by the await.
            RaisePropertyChanged("ButtonBackground");
            RaisePropertyChanged("C4REntitlementErrorVisibility");
            RaisePropertyChanged("HasC4REntitlement");
             
        }

    }
}
