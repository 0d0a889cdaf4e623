using System.Windows;
using System.Windows.Media.Imaging;
using PnIDModeler.Models;
using Autodesk;
namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// The View Model for the project synchronization view.
    /// </summary>
    public class PnIdProjectSyncViewModel : ModelingViewModel
    {
        #region Private Member Variables
        /// <summary>
        /// Backing value for SyncProgress. The setter raises a change notification on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        int _SyncProgress;
        #endregion

        #region Construction

        /// <summary>
        /// Initialize a new instance of the PnIdProjectSyncViewModel class.
        /// </summary>
        public PnIdProjectSyncViewModel()
          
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
                 // Stays empty when no host app is available.
                 string assocProjName = string.Empty;
                if (ClientApp.HostApp != null)
                {
                    assocProjName = ClientApp.HostApp.GetAssociatedProjectName();
                }

                return assocProjName;
            }
        }


        public int SyncProgress
        {
            get
            {
                return _SyncProgress;
            }
            set
            {
                _SyncProgress = value;
                this.RaisePropertyChanged("SyncProgress");
            }
        }


        /// <summary>
        /// Gets the associated project's thumbnail.
        /// </summary>
        public BitmapImage AssociatedProjectImage
        {
            get
            {
                // Null when no project is associated or no host app exists.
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
                // A null or empty associated project id counts as no association.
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
        public override void InvalidateView()
        {
        }
    }
}
