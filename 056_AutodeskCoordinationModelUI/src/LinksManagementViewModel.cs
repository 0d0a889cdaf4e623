using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.WPFFramework;
using Autodesk.CoordinationModelDB;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// View model for linking files window
    /// </summary>
    public class LinksManagementViewModel : ViewModel, ILinksManagementViewModel
    {
        private Document m_document;

        #region Public properties

        public static readonly DependencyProperty LinksProperty =
            DependencyProperty.Register("Links", typeof(ObservableCollection<NavisworksLink>), typeof(LinksManagementViewModel));
        public ObservableCollection<NavisworksLink> Links
        {
            get => (ObservableCollection<NavisworksLink>)GetValue(LinksProperty);
            set => SetValue(LinksProperty, value);
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="revitDocument">Project file as Revit document instance</param>
        public LinksManagementViewModel(Document revitDocument)
        {
            // Keeps the document so that path conversions, path comparisons and server calls all
            // resolve against this project.
            m_document = revitDocument;

            // Get files from revit document
            Links = new ObservableCollection<NavisworksLink>();
            // Builds one row per server already stored in the document; each server is handed its
            // row first so that UpdateLinkStatus can fill that row in.
            List<NavisworksServer> serverList = NavisworksServerManagement.GetListOfServers(m_document);
            foreach (NavisworksServer server in serverList)
            {
                NavisworksLink newLink = new NavisworksLink { };
                server.Link = newLink;
                server.UpdateLinkStatus();
                // Works out editability only after UpdateLinkStatus, because it reads the
                // AbsolutePath that the status update may have set.
                newLink.IsPathTypeEditable = allowEditingOfPathType(newLink, m_document);
                // Rows loaded from the document get ids from the shared counter (0, 1, 2...), so
                // they never clash with the negative ids of rows that have not been initialized
                // yet.
                newLink.InitializeId();
                Links.Add(newLink);
            }

            // Add callback to set isDirty to true when files are added or removed
            Links.CollectionChanged += OnLinksChanged;
            // Clears the flag explicitly so a freshly opened dialog starts out as unchanged.
            IsDirty = false;
        }

        /// <summary>
        /// Set isDirty flagg when the files list changes
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">event arguments</param>
        private void OnLinksChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        #region LinkedFilesWindow workings

        /// <summary>
        /// Add new rvt file to list of linked files
        /// </summary>
        /// <param name="positioning">The link's instance positioning</param>
        public void AddFile(NavisworksLinkPositionType positioning)
        {
            FileOpenDialog openDialog = new FileOpenDialog(string.Concat(Autodesk.CoordinationModelUI.Properties.Resources.String_NavisworksFileFilter, " (*.nwd, *.nwc)|*.nwd;*.nwc"))
            {
            };
            ItemSelectionDialogResult dialogResult = openDialog.Show();

            if (dialogResult == ItemSelectionDialogResult.Confirmed)
            {
                ModelPath selectedDialogPath = openDialog.GetSelectedModelPath();
                string filePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(selectedDialogPath);

                // Check that the file is not already in the list
                if (Links.Any(l => PathUtilities.AreThosePathsEquivalent(m_document, l.SavedPath, filePath)))
                {
                    return;
                }

                NavisworksLink newLink = createLink(filePath, positioning);
                newLink.InitializeId();
                // The row is added before the server is created, so it stays in the list and marks
                // the dialog dirty even if creating the server fails.
                Links.Add(newLink);

                // Add server to database
                NavisworksServer server = null;
                // CreateServer can return false and still produce a server that is saved as
                // unloaded; only that case gets the error dialog, and any other failure gives no
                // feedback.
                if (CoordinationModelDBManagement.CreateServer(m_document, newLink, out server))
                {
                    CoordinationModelUIApplication.UpdateAllViews(m_document);
                    // Need to call UpdateLinkStatus after doing work on the linkServerComposite to make sure the link is in the correct state
                    server.UpdateLinkStatus();
                }
                else if (server != null && server.IsUnloaded)
                {
                    // if creating the server fails and the server is saved in an unloaded state, we can infer that the file could not be opened
                    showFailedToOpenErrorDialog(newLink.SavedPath);
                    server.UpdateLinkStatus();
                }
            }
        }

        /// <summary>
        /// Remove selected files from the link list
        /// </summary>
        /// <param name="links">files to be removed</param>
        public void RemoveFiles(IList<NavisworksLink> links)
        {
            // Removing an item that is not in Links does nothing. Each removal that does succeed
            // raises CollectionChanged, so IsDirty is set.
            foreach (NavisworksLink link in links)
            {
                Links.Remove(link);
            }
        }


        /// <summary>
        /// Save the linkedFilesWindow selections to the Revit file
        /// </summary>
        public void Save()
        {
            // Remove unselected documents and insert selected ones
            CoordinationModelDBManagement.ApplyDialogChanges(m_document, Links);
            IsDirty = false;
        }

        /// <summary>
        /// Converts the saved path when the user switches between relative and absolute. If the
        /// conversion is not possible, the selector is put back to its old type and the path is
        /// left untouched.
        /// </summary>
        public void OnSavedPathTypeChanged(NavisworksLink selectedLink, NavisworksLinkPathType newPathType)
        {
            if (null == selectedLink)
            {
                return;
            }

            if (NavisworksLinkPathType.Absolute == newPathType)
            {
                string fullPathAbsolute = PathUtilities.MakeAbsolutePathFromDocument(m_document, selectedLink.SavedPath);

                // A result that is still not rooted means no absolute form could be found, so the
                // choice is reverted to Relative.
                if (!Path.IsPathRooted(fullPathAbsolute))
                {
                    selectedLink.SavedPathType = NavisworksLinkPathType.Relative;
                    return;
                }

                selectedLink.SavedPath = fullPathAbsolute;
                IsDirty = true;
            }
            else // (NavisworksLinkPathType.Relative == newPathType)
            {
                string fullPathRelative = PathUtilities.MakeRelativePathToDocument(m_document, selectedLink.SavedPath);

                // A result that is still rooted means no relative form exists, for example on a
                // different drive, so the choice is reverted to Absolute.
                if (Path.IsPathRooted(fullPathRelative))
                {
                    selectedLink.SavedPathType = NavisworksLinkPathType.Absolute;
                    return;
                }

                selectedLink.SavedPath = fullPathRelative;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Reload the selected link
        /// </summary>
        /// <param name="selectedLink">The link being reloaded</param>
        public void Reload(NavisworksLink selectedLink)
        {
            NavisworksServer server = null;

            // The server is looked up by the row's SavedPath, so that path must still match what
            // the database stores.
            if (CoordinationModelDBManagement.ReloadServer(m_document, selectedLink.SavedPath, out server))
            {
                server.UpdateLinkStatus();
            }
            else if (server != null && server.IsUnloaded)
            {
                // if reloading the server fails and the server is saved in an unloaded state, we can infer that the file could not be opened
                showFailedToOpenErrorDialog(selectedLink.SavedPath);
                server.UpdateLinkStatus();
            }

            // Views are refreshed whether or not the reload succeeded.
            CoordinationModelUIApplication.UpdateAllViews(m_document);
        }

        /// <summary>
        /// Reload the selected link from a new path
        /// </summary>
        /// <param name="selectedLink">The link being reloaded</param>
        public void ReloadFrom(NavisworksLink selectedLink)
        {
            FileOpenDialog reloadFromDialog = new FileOpenDialog(string.Concat(Autodesk.CoordinationModelUI.Properties.Resources.String_NavisworksFileFilter, " (*.nwd, *.nwc)|*.nwd;*.nwc"))
            {
            };

            ItemSelectionDialogResult dialogResult = reloadFromDialog.Show();

            if (dialogResult == ItemSelectionDialogResult.Confirmed)
            {
                ModelPath selectedDialogPath = reloadFromDialog.GetSelectedModelPath();
                string updatedAbsoluteFilePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(selectedDialogPath);

                // Check that it is not saving a path that's already in the list.
                if (Links.Any(l => PathUtilities.AreThosePathsEquivalent(m_document, l.SavedPath, updatedAbsoluteFilePath)))
                {
                    return;
                }

                string updatedSavedPath = updatedAbsoluteFilePath;
                bool savedPathTypeChanged = false;
                // Tries to keep a relative saved path relative. If the new file cannot be reached
                // relatively, it falls back to absolute and flags the type change.
                if (NavisworksLinkPathType.Relative == selectedLink.SavedPathType)
                {
                    string updatedRelativeFilePath = PathUtilities.MakeRelativePathToDocument(m_document, updatedAbsoluteFilePath);
                    if (Path.IsPathRooted(updatedRelativeFilePath))
                    {
                        savedPathTypeChanged = true;
                    }
                    else
                    {
                        updatedSavedPath = updatedRelativeFilePath;
                    }
                }

                NavisworksServer server = null;

                // The old SavedPath identifies the server; the new saved and absolute paths are
                // passed in to replace it.
                if (CoordinationModelDBManagement.ReloadServer(m_document, selectedLink.SavedPath, out server, updatedSavedPath, updatedAbsoluteFilePath))
                {
                    // The row is only updated after the database accepts the reload, so a failed
                    // reload leaves the row pointing at its old file.
                    if (savedPathTypeChanged)
                    {
                        selectedLink.SavedPathType = NavisworksLinkPathType.Absolute;
                        IsDirty = true;
                    }

                    selectedLink.SavedPath = updatedSavedPath;
                    selectedLink.AbsolutePath = updatedAbsoluteFilePath;

                    server.UpdateLinkStatus();
                }
                else if (server != null && server.IsUnloaded)
                {
                    // if reloading the server fails and the server is saved in an unloaded state, we can infer that the file could not be opened
                    showFailedToOpenErrorDialog(updatedAbsoluteFilePath);
                    server.UpdateLinkStatus();
                }

                CoordinationModelUIApplication.UpdateAllViews(m_document);
            }
        }

        /// <summary>
        /// Unload the selected link
        /// </summary>
        /// <param name="selectedLink">The link being unloaded</param>
        public void Unload(NavisworksLink selectedLink)
        {
            if (CoordinationModelDBManagement.UnloadServer(m_document, selectedLink.SavedPath))
            {
                CoordinationModelUIApplication.UpdateAllViews(m_document);
            }
        }

        /// <summary>
        /// Add link instance to the view
        /// </summary>
        /// <param name="selectedLink">The link for which an instance will be created</param>
        /// <param name="positioning">The link's instance positioning</param>
        public void PlaceInstance(NavisworksLink selectedLink, NavisworksLinkPositionType positioning)
        {
            if (CoordinationModelDBManagement.CreateInstanceForServer(m_document, selectedLink.SavedPath, positioning))
            {
                CoordinationModelUIApplication.UpdateAllViews(m_document);
            }
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// The path type can only be switched when the link and the project share a path root. If
        /// either path is empty, for example an unsaved project, switching is disabled.
        /// </summary>
        private static bool allowEditingOfPathType(NavisworksLink link, Document document)
        {
            if (string.IsNullOrEmpty(link.AbsolutePath) ||
                string.IsNullOrEmpty(document.PathName))
            {
                return false;
            }

            return Path.GetPathRoot(link.AbsolutePath) == Path.GetPathRoot(document.PathName);
        }

        private NavisworksLink createLink(string filePath, NavisworksLinkPositionType positioning)
        {
            // A new row starts as NotFound with an empty size, and InstancesCount starts at 1
            // because adding a file also places one instance.
            NavisworksLink link = new NavisworksLink
            {
                LinkName = Path.GetFileName(filePath),
                SavedPathType = Path.IsPathRooted(filePath) ? NavisworksLinkPathType.Absolute : NavisworksLinkPathType.Relative,
                SavedPath = filePath,
                Status = NavisworksLinkStatusType.NotFound,
                FileSize = "",
                Positioning = positioning,
                InstancesCount = 1,
                AbsolutePath = PathUtilities.MakeAbsolutePathFromDocument(m_document, filePath)
            };
            link.IsPathTypeEditable = allowEditingOfPathType(link, m_document);
            // If the file cannot be read (missing file, bad path, no access), the exception is
            // swallowed and the row stays NotFound with no size shown.
            try
            {
                // Get the file size and set it as a property
                FileInfo fi = new FileInfo(link.AbsolutePath);
                link.SetFormattedSize(fi.Length);
                link.Status = NavisworksLinkStatusType.Found;
            }
            catch (Exception)
            {
            }

            return link;
        }

        private static void showFailedToOpenErrorDialog(string filePath)
        {
            TaskDialog errorDialog = new TaskDialog(Autodesk.CoordinationModelUI.Properties.Resources.String_ErrorDialogTitle);
            // The message is built from two resource parts with the file path placed between them.
            errorDialog.MainInstruction = Autodesk.CoordinationModelUI.Properties.Resources.String_FailedToOpenErrorMessagePart1 + filePath + Autodesk.CoordinationModelUI.Properties.Resources.String_FailedToOpenErrorMessagePart2;
            errorDialog.AllowCancellation = false;
            errorDialog.CommonButtons = TaskDialogCommonButtons.Ok;
            errorDialog.DefaultButton = TaskDialogResult.Ok;
            errorDialog.TitleAutoPrefix = false;
            errorDialog.Show();
        }

        #endregion
    }
}
