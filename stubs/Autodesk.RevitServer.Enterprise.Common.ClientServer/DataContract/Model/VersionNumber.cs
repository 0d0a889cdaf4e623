// Stand-in for the model server's client-server library: the number of one saved version of a model.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class VersionNumber
    {
        public VersionNumber(int number)
        {
            Number = number;
        }

        public int Number { get; private set; }

        public override string ToString()
        {
            return Number.ToString();
        }
    }
}
