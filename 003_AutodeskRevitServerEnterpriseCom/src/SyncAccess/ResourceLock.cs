using System;
using System.Threading;
using Autodesk.RevitServer.Enterprise.Common.Server.Helper.SyncAccess.LockDatabases;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.SyncAccess
{
    /// <summary>
    /// lock on server
    /// only one thread could be updating central permissions, etc...
    /// "resource" here could be names relating to central permissions, or permission file mirror, etc...
    /// </summary>
    public class ResourceLock : IDisposable
    {
        /// <summary>
        /// the (full) path to the db storing lock info
        /// </summary>
        private string mLockDbPath;

        /// <summary>
        /// the user that acquired the lock.
        /// used for the unlocking when disposed
        /// </summary>
        private ClientServer.DataContract.Model.UserName mUserAcquiredLock;

        /// <summary>
        /// true: unlock this resource on disposing
        /// false: the calling program has to unlock it explicitly
        /// </summary>
        private bool mUnlockOnDisposing = true;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="modelResourceId">one of the pre-defined lockable resource</param>
        /// <param name="modelPath"></param>
        public ResourceLock(ModelResourceId modelResourceId, string modelPath, bool unlockOnDisposing = true)
        {
            mLockDbPath = getModelResourceLockPath(modelPath, modelResourceId);
            mUnlockOnDisposing = unlockOnDisposing;
        }

        /// <summary>
        /// lock resource for exclusive or shared access, waiting until the lock is acquired
        /// </summary>
        /// <param name="userName"></param>
        public void lockResource(ClientServer.DataContract.Model.UserName userName, bool exclusive)
        {
            // an exponential backoff doubling retry strategy
            int lockIntervalMs = 250;
            while (!lockResourceWithoutWait(userName, exclusive))
            {
                Thread.Sleep(lockIntervalMs);
                // The wait doubles from 250 ms and stops growing at 128000 ms, because 64000 is
                // the last value that still gets doubled. There is no timeout, so a lock never
                // released blocks the caller forever.
                lockIntervalMs = lockIntervalMs >= 64000 ? lockIntervalMs : lockIntervalMs * 2;
            }
            // Recorded only after acquisition, so disposing an instance that never locked releases
            // nothing.
            mUserAcquiredLock = userName;
        }

        /// <summary>
        /// unlock the resournce
        /// </summary>
        /// <param name="userName"></param>
        public void unlockResource(ClientServer.DataContract.Model.UserName userName)
        {
            using (ResourceLockTextDB db = new ResourceLockTextDB())
            {
                db.openOrCreateDB(mLockDbPath, false);
                // Deletes this user's record whether it was shared or exclusive. The user's lock
                // is one record, not a count.
                db.deleteRecord(userName);
                db.closeDB();
            }
            mUserAcquiredLock = null;
        }

        /// <summary>
        /// dispose is fine.
        /// the caller cannot guarantee the release of this lock otherwise
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // With unlockOnDisposing false, the lock outlives the object, and unlockResource must
            // be called explicitly.
            if (disposing && mUnlockOnDisposing && mUserAcquiredLock != null && !mUserAcquiredLock.isNoOne())
            {
                unlockResource(mUserAcquiredLock);
            }
        }

        #region private
        private bool lockResourceWithoutWait(ClientServer.DataContract.Model.UserName userName, bool exclusive)
        {
            using (ResourceLockTextDB db = new ResourceLockTextDB())
            {
                db.openOrCreateDB(mLockDbPath, false);
                var records = db.readAllRecords();

                if (records != null)
                {
                    // go through all the locks currently issued, if any conflicting locks found, return false.
                    foreach (var lo in records)
                    {
                        // Records of the same user never conflict, so a user can re-lock or change
                        // mode. Any exclusive lock, held or requested, conflicts with every other
                        // user.
                        if (!lo.UserName.Equals(userName) && (lo.Exclusive | exclusive))
                        {
                            db.closeDB();
                            return false;
                        }
                    }
                }

                // now it's guaranteed that there's no conflicting locks, record the lock for the user
                var record = new ResourceLockRecord(userName, exclusive, DateTime.Now);
                // The check and the write happen inside one open of the lock file. Whether that
                // excludes other processes depends on how ResourceLockTextDB opens it.
                db.updateRecord(record, true);
                db.closeDB();
                return true;
            }
        }

        /// <summary>
        /// return the full path to the lock db of the resource identified by modelResouceId
        /// </summary>
        /// <param name="modelPath"></param>
        /// <param name="modelResouceId"></param>
        /// <returns></returns>
        private static string getModelResourceLockPath(string modelPath, ModelResourceId modelResouceId)
        {
            var permissionPathUtils = Autodesk.Social.Core.InversionOfControl.CastleClassFactory.Instance.Resolve<ClientServer.Helper.Utils.IPermissionPathUtils>();

            switch (modelResouceId)
            {
                case ModelResourceId.CentralPermissions:
                    return System.IO.Path.Combine(permissionPathUtils.GetModelPermissionsPathUsingModelPath(modelPath), "syncAccessLock.sal");

                case ModelResourceId.LastestPermissionsMirror:
                    return System.IO.Path.Combine(permissionPathUtils.GetModelMirroredPermissionsPathUsingModelPath(modelPath), "syncAccessLock.sal");
                default:
                    // Throws when a ModelResourceId value has no case here, so a lock never runs
                    // against an undefined path.
                    throw new System.NotImplementedException("A new ModelResourceId is added, however, its path has NOT been defined.");
            }
        }
        #endregion
    }
}
