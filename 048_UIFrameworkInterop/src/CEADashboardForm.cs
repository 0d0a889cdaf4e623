/*
 * Hosts a results control that fills a WinForms window, kept as one instance that is created
 * lazily. Callers get the form through GetInstance and then call DisplayDialog, which uses
 * BeginInvoke to show it on the form's own thread. Cleanup uses a blocking Invoke to hide the form
 * and end that thread's message loop. When the user closes the window it is only hidden, so the
 * same instance and its saved state are reused. Event handlers record whether the form is active,
 * its last position and its last non-minimized window state, and the next display restores them.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CEAResultsCtrlLibrary;

namespace UIFrameworkInterop
{
    /// <summary>
    /// Container for the CEAResults control which is the main CEA user interface.
    /// </summary>
    public class CEADashboardForm : Form
    {
        private System.ComponentModel.Container components;
        /// <summary>
        /// Same object as the docked child control, held through its interface so GetCEACtrl can
        /// hand it out.
        /// </summary>
        private ICEAResultsCtrl m_pCEActrl;
        /// <summary>
        /// Starts as Normal, the enum's zero value, until a resize records another state.
        /// </summary>
        private FormWindowState m_WindowState;                      // The state of the dashboard.
        private bool m_bActive;                                     // Whether this dashboard is active or not.
        private bool m_bDashboardInitialized;                       // Whether this dashboard is constructed completely.
        private bool m_bFirstShow;                                  // Whether this is the first time that this dashboard is shown or not.
        /// <summary>
        /// Location saved at the last deactivation; DisplayDialogCallbackFunc applies it only after
        /// the first show.
        /// </summary>
        private int m_PosX = 0;
        private int m_PosY = 0;
        /// <summary>
        /// Static, so it becomes true as soon as any instance finishes its constructor, and
        /// isDashboardWellConstructed reports it from every instance.
        /// </summary>
        private static bool s_bIsWellConstructed;

        private delegate void CloseDialogDelegate();
        private delegate void DisplayDialogDelegate();
        /// <summary>
        /// The single shared form; CreateInstance is the only place that assigns it.
        /// </summary>
        private static CEADashboardForm m_pInstance = null;

        //--------------------------------------------------------------------------------------------------
        public CEADashboardForm()
        {
            // The results control fills the whole window.
            CEAResultsCtrl pCEActrl = new CEAResultsCtrl();
            pCEActrl.Dock = DockStyle.Fill;
            Controls.Add(pCEActrl);
            m_pCEActrl = pCEActrl;
            m_bFirstShow = true;
            // These handlers keep the active flag, saved position and saved window state current
            // for later DisplayDialog calls.
            Activated += new EventHandler(CEADashboardForm_Activate);
            Deactivate += new EventHandler(CEADashboardForm_Deactivate);
            FormClosing += new FormClosingEventHandler(CEADashboardForm_FormClosing);
            Resize += new EventHandler(CEADashboardForm_FormResize);
            m_bDashboardInitialized = true;
            s_bIsWellConstructed = true;
        }
        //--------------------------------------------------------------------------------------------------
        internal static CEADashboardForm GetInstance()
        {
            // The first call builds the form, and every later call returns that same object.
            if (!isCEADashboardCreated()) CreateInstance();
            return m_pInstance;
        }
        //--------------------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool isCEADashboardVisibleAndActive()
        {
            bool bRetVal = false;

            if (null != m_pInstance)
            {
                byte uVisible = 0;
                // Returns true only if the form is both shown and currently active, so a visible
                // window behind another application's window reports false.
                if (m_pInstance.Visible && m_pInstance.m_bActive)
                {
                    uVisible = 1;
                }
                bRetVal = 0 != uVisible;
            }

            return bRetVal;
        }
        //--------------------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool isCEADashboardCreated()
        {
            return null != m_pInstance;
        }
        //--------------------------------------------------------------------------------------------------
        public ICEAResultsCtrl GetCEACtrl() { return m_pCEActrl; }
        //--------------------------------------------------------------------------------------------------
        public void DisplayDialog()
        {
            // BeginInvoke needs a window handle, so one is created first if it is missing.
            // Creating it here ties the form to the calling thread.
            if (!IsHandleCreated) CreateHandle();
            // Returns at once; the display runs when the form's thread processes its message
            // queue.
            BeginInvoke(new DisplayDialogDelegate(DisplayDialogCallbackFunc));
        }
        //--------------------------------------------------------------------------------------------------
        public void Cleanup()
        {
            // With no handle there is no thread to marshal to, so the call does nothing. Otherwise
            // Invoke blocks until the cleanup has run on the form's thread.
            if (IsHandleCreated)
            {
                Invoke(new CloseDialogDelegate(CleanupCallbackFunc));
            }
        }

        //--------------------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDashboardInitialized() { return m_bDashboardInitialized; }
        //--------------------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isDashboardWellConstructed() { return s_bIsWellConstructed; }

        //--------------------------------------------------------------------------------------------------
        private void ManagedClassDestructor()
        {
            System.ComponentModel.Container container = components;
            // Disposes the component container if one exists, then runs the unmanaged hook,
            // matching the order Dispose(true) expects.
            if (container != null)
            {
                container.Dispose();
            }
            UnmanagedClassDestructor();
        }

        //--------------------------------------------------------------------------------------------------
        private void UnmanagedClassDestructor()
        {
        }

        //--------------------------------------------------------------------------------------------------
        private static void CreateInstance()
        {
            if (null == m_pInstance)
            {
                m_pInstance = new CEADashboardForm();
            }
        }
        //--------------------------------------------------------------------------------------------------
        private void DisplayDialogCallbackFunc()
        {
            // The first show keeps the form's default start position. Later shows pin the window
            // to the spot recorded at the last deactivation.
            if (!m_bFirstShow)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                Location = new Point(m_PosX, m_PosY);
            }

            // Applies the last non-minimized state. For example, a window that was maximized and
            // then minimized before hiding comes back maximized.
            WindowState = m_WindowState;
            Activate();
            // An already visible window is only raised; a hidden one is shown.
            if (Visible)
            {
                BringToFront();
            }
            else
            {
                Show();
            }
            if (m_bFirstShow) m_bFirstShow = false;
        }
        //--------------------------------------------------------------------------------------------------
        private void CleanupCallbackFunc()
        {
            if (Visible)
            {
                Hide();
            }
            // This runs through Invoke, so it ends the message loop of the form's own thread.
            // KeepAlive keeps the form reachable until that call has returned.
            Application.ExitThread();
            GC.KeepAlive(this);
        }
        //--------------------------------------------------------------------------------------------------
        void CEADashboardForm_Activate(System.Object sender, System.EventArgs e)
        {
            m_bActive = true;
        }
        //--------------------------------------------------------------------------------------------------
        void CEADashboardForm_Deactivate(object sender, System.EventArgs e)
        {
            // Saves the position on every loss of focus so the next DisplayDialog can restore it.
            m_PosX = Location.X;
            m_PosY = Location.Y;
            m_bActive = false;
        }
        //--------------------------------------------------------------------------------------------------
        void CEADashboardForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // Do not close from here. Hide this window!
            e.Cancel = true;
            // Because closing is cancelled, the form is never disposed this way, and GetInstance
            // keeps returning a usable window.
            Hide();
        }
        //--------------------------------------------------------------------------------------------------
        void CEADashboardForm_FormResize(object sender, System.EventArgs e)
        {
            // A minimized state is not recorded, so restoring never reopens the window minimized.
            if (FormWindowState.Minimized != WindowState)
            {
                m_WindowState = WindowState;
            }
        }

        //--------------------------------------------------------------------------------------------------
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finally blocks make sure the base Form is disposed even if a destructor hook
            // throws.
            if (disposing)
            {
                try
                {
                    // Invoke managed class destructor.
                    ManagedClassDestructor();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // Invoke unmanaged class destructor.
                    UnmanagedClassDestructor();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
