/*
 * COM-visible bridge registered into the embedded browser as ProfileHost, so page script can call
 * OnSave and OnClose. Both calls go to whichever ProfileMFEDlg was set last. One static Instance
 * is reused across dialogs, and each new dialog re-points it through SetHostDlg.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace CommonAdditionalUI
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ProfileHost
    {
        private ProfileMFEDlg m_hostDlg;

        public static ProfileHost Instance { get; private set; }

        public ProfileHost(ProfileMFEDlg dlg)
        {
            SetHostDlg(dlg);
            Instance = this;
        }

        public void SetHostDlg(ProfileMFEDlg dlg)
        {
            m_hostDlg = dlg;
        }

        /// <summary>
        /// The page's argument is ignored; SaveDialog fetches the saved dates from the server
        /// itself.
        /// </summary>
        public void OnSave(object professionalInfo)
        {
            m_hostDlg.SaveDialog();
        }

        public void OnClose()
        {
            m_hostDlg.CloseDialog();
        }

        public class ProfessionalInfo
        {
            public string Company { get; set; }
            public string RoleId { get; set; }
            public string JobTitle { get; set; }
            public List<int> IndustryTaxonomyIds { get; set; }
        }
    }
}
