// Stand-in for the model server's client-server library: a user's name as the data contracts carry it.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class UserName
    {
        private readonly string mName;

        public UserName(string name)
        {
            mName = name;
        }

        public string asString()
        {
            return mName;
        }

        /// <summary>
        /// True for the name of no one: an empty name.
        /// </summary>
        public bool isNoOne()
        {
            return string.IsNullOrWhiteSpace(mName);
        }

        public static explicit operator string(UserName userName)
        {
            return userName?.mName;
        }

        public override bool Equals(object obj)
        {
            return obj is UserName other && string.Equals(mName, other.mName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return mName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(mName);
        }

        public override string ToString()
        {
            return mName;
        }
    }
}
