using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    /// <summary>
    /// Class used for accessing shared utility functions on Server that can be used by Central and/or WS.
    /// </summary>
    public class ServerSharedUtils
    {
        #region Singleton pattern.

        private static volatile ServerSharedUtils instance = null;
        private static object lockObj = new object();
        #endregion

        /// <summary>
        /// Virtual property for ModelPathUtils, used for accessing the server side version of functions.
        /// </summary>
        public virtual IModelPathUtils ModelPathUtils { get; set; }

        /// <summary>
        /// Instance through which shared utility functions can be accessed.
        /// </summary>
        public static ServerSharedUtils Instance
        {
            get
            {
                // Double-checked locking. The volatile field keeps the null test outside the lock
                // from seeing a partly built instance.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new ServerSharedUtils();
                            // Runs before the instance is returned inside the lock, but after it
                            // has been assigned. A thread passing the outer check in between can
                            // see ModelPathUtils still unset.
                            instance.ModelPathUtils = ClientServer.Helper.Utils.ModelPathUtils.Instance;
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Wrapper class for generating named mutexes with necessary permissions
        /// </summary>
        /// <param name="strMutexName"></param>
        /// <returns></returns>
        public static Mutex getMutexWithGivenName(string strMutexName)
        {
            Mutex namedMutex = null;

            bool bMutexNotFound = false;
            bool bUnauthorizedAccessError = false;
            bool bCreatedNewMutex = false;

            // First try to open an existing mutex
            try
            {
                // Opening first lets processes under different identities share one mutex,
                // whichever created it.
                namedMutex = Mutex.OpenExisting(strMutexName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                bMutexNotFound = true;
            }
            catch (UnauthorizedAccessException exUnauthorized)
            {
                // Access denied means the mutex exists under an ACL that excludes this user. The
                // branch below tries to add the user to it.
                LogUtils.LogMessage(exUnauthorized);
                bUnauthorizedAccessError = true;
            }

            // create new mutex
            if (bMutexNotFound)
            {
                MutexSecurity securitySettings = new MutexSecurity();

                // We also need to update the Access Control Lists to ensure Local System/ Network Service users have full control
                SecurityIdentifier adminIdentity = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                MutexAccessRule systemRule = new MutexAccessRule(adminIdentity, MutexRights.FullControl, AccessControlType.Allow);
                securitySettings.AddAccessRule(systemRule);

                SecurityIdentifier networkIdentity = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
                systemRule = new MutexAccessRule(networkIdentity, MutexRights.FullControl, AccessControlType.Allow);
                securitySettings.AddAccessRule(systemRule);

                // also add an access control rule for the hardcoded server application pool identity;
                // if that account is not on the machine, only log it
                MutexAccessRule appPoolRule = new MutexAccessRule("IIS APPPOOL\\RevitServerAppPool2026", MutexRights.FullControl, AccessControlType.Allow);
                try
                {
                    // Adding a rule for a named account resolves it to a SID, which throws when
                    // the account does not exist on this machine. Logging lets creation go ahead
                    // without it.
                    securitySettings.AddAccessRule(appPoolRule);
                }
                catch (IdentityNotMappedException)
                {
                    LogUtils.LogMessage("We are about to create mutex: " + strMutexName + ", but we are unable to add access rule to the mutex for apppool user i.e.: IIS APPPOOL\\RevitServerAppPool2026");
                }

                // Add full control for the current user so we dont' fail with access denied
                String userName = Environment.UserDomainName + "\\" + Environment.UserName;
                MutexAccessRule currentUserRule = new MutexAccessRule(userName, MutexRights.FullControl, AccessControlType.Allow);
                try
                {
                    securitySettings.AddAccessRule(currentUserRule);
                }
                catch (IdentityNotMappedException)
                {
                    LogUtils.LogMessage("We are about to create mutex: " + strMutexName + ", but we are unable to add access rule to the mutex for current user i.e.: " + userName);
                }

                // now create the mutex with explicit security settings
                namedMutex = new Mutex(false, strMutexName, out bCreatedNewMutex, securitySettings);

                if (!bCreatedNewMutex)
                {
                    LogUtils.LogMessage("ERROR: Unable to create the mutex with name: " + strMutexName + " Current user is: " + userName);
                }
                else
                {
                    LogUtils.LogMessage("Successfully created mutex with name: " + strMutexName + " Current user is: " + userName);
                }
            }
            else if (bUnauthorizedAccessError)
            {
                // Try binding to mutex again with ChangePermission rights and add current user with full control
                // since mutex with name is already available, we expect that mutex security descriptor has necessary permissions for the
                // current user
                String userName = Environment.UserDomainName + "\\" + Environment.UserName;
                try
                {
                    // Opens with only the rights needed to read and rewrite the ACL. This can
                    // succeed even when a plain open was refused.
                    namedMutex = Mutex.OpenExisting(strMutexName, MutexRights.ReadPermissions | MutexRights.ChangePermissions);
                    MutexSecurity securitySettings = namedMutex.GetAccessControl();

                    // also add an access control rule to allow current user full access for this mutex
                    MutexAccessRule currentUserRule = new MutexAccessRule(userName, MutexRights.FullControl, AccessControlType.Allow);

                    try
                    {
                        securitySettings.AddAccessRule(currentUserRule);
                    }
                    catch (IdentityNotMappedException)
                    {
                        LogUtils.LogMessage("Unable to add access rule to mutex with name: " + strMutexName + " for current user i.e.: " + userName);
                        // Rethrown, not caught by the UnauthorizedAccessException handler below,
                        // so an unmappable current user propagates to the caller.
                        throw;
                    }
                    namedMutex.SetAccessControl(securitySettings);
                    LogUtils.LogMessage("Updated mutex security for mutex with name: " + strMutexName + " Added access permissions for current user: " + userName);
                    // Now that we hopefully updated the security settings, open the mutex with normal permissions
                    namedMutex = Mutex.OpenExisting(strMutexName);
                }
                catch (UnauthorizedAccessException uex)
                {
                    LogUtils.LogMessage("Unable to change permissions for mutex with name: " + strMutexName + " Current user is: " + userName);
                    LogUtils.LogMessage(uex);
                    throw;
                }
            }
            return namedMutex;
        }
    }
}
