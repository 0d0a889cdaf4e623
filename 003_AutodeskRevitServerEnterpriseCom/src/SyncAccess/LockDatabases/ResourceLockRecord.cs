using System;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.SyncAccess.LockDatabases
{
    /// <summary>
    /// Details of a resource lock record
    /// </summary>
    internal class ResourceLockRecord
    {
        /// <summary>
        /// who locked it.
        /// Note: lock token has the information about which user has locked the resource.
        /// However, we need this information when the lock is valid across server cluster and it's hard to pass
        /// the token around.
        /// </summary>
        public UserName UserName { get; private set; }

        /// <summary>
        /// true: the lock is exclusive
        /// false: the lock is shared
        /// </summary>
        public bool Exclusive { get; private set; }

        /// <summary>
        /// timestamp
        /// </summary>
        public DateTime TimeStamp { get; private set; }

        public ResourceLockRecord(UserName userName, bool exclusive, DateTime timeStamp)
        {
            UserName = userName;
            Exclusive = exclusive;
            TimeStamp = timeStamp;
        }

        /// <summary>
        /// for debug
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The fields are joined with '|'. A user name containing '|' produces a line that
            // TryParse rejects because of the field count.
            return string.Format("{0}|{1}|{2}", UserName.asString(), Exclusive.ToString(), TimeStamp.ToString());
        }

        /// <summary>
        /// return a lock recrod object from a string
        /// </summary>
        /// <param name="text"></param>
        /// <param name="rec"></param>
        /// <returns></returns>
        public static bool TryParse(string text, out ResourceLockRecord rec)
        {
            rec = null;

            if (!string.IsNullOrEmpty(text))
            {
                var strArr = text.Split('|');
                // Exactly three fields are required, for example "bob|True|<timestamp>". Extra or
                // missing separators reject the line.
                if (strArr.Length == 3)
                {
                    try
                    {
                        UserName userName = new UserName(strArr[0]);
                        bool exclusive;
                        DateTime timeStamp;
                        // Timestamps are written and parsed with the current culture. Records
                        // written under another culture may fail to parse and be skipped.
                        if (!userName.isNoOne() &&
                            bool.TryParse(strArr[1], out exclusive) &&
                            DateTime.TryParse(strArr[2], out timeStamp))
                        {
                            rec = new ResourceLockRecord(userName, exclusive, timeStamp);
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
    }
}
