// Stand-in for the viewer core library: a cloud request that could not be made or was refused.
using System;

namespace LightboxCore.DM
{
    public class ApiRequestException : Exception
    {
        public ApiRequestException(string message) : base(message) { }
    }
}
