/*
 * Single-instance error window shown when the profile page cannot be reached. The static
 * m_instance keeps at most one open, a repeated ShowDlg brings it to the front, OnClosed clears
 * the slot, and Escape closes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;

namespace CommonAdditionalUI
{
    public partial class ProfileErrorDlg : ChildWindow
    {
        /// <summary>
        /// Non-null exactly while a window is open; OnClosed resets it.
        /// </summary>
        private static ProfileErrorDlg? m_instance = null;

        public ProfileErrorDlg()
        {
            InitializeComponent();
            // Parented to Revit's main window only when the application has started.
            if (App.UIControlApp is not null)
            {
                SetParent(App.UIControlApp.MainWindowHandle);
            }
        }

        public static void ShowDlg()
        {
            //if there is one existing dlg opened, just we cannot open another
            if (m_instance != null)
            {
                m_instance.Activate();
                return;
            }
            m_instance = new ProfileErrorDlg();

            m_instance.Show();
        }

        public void CloseDialog()
        {
            m_instance?.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Clearing the slot lets the next ShowDlg build a new window.
            m_instance = null;
        }

        void OnKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
