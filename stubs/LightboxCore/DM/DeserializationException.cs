// Stand-in for the viewer core library: a cloud reply that could not be read.
using System;

namespace LightboxCore.DM
{
    public class DeserializationException : Exception
    {
        public DeserializationException(string message) : base(message) { }
    }
}
