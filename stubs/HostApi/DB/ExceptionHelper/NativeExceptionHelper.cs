// Stand-in for the host's API: turns an exception that the host's native code raises, named, into the managed
// exception that the caller gave for that name, while the helper is in use.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExceptionHelper
{
    public class NativeExceptionHelper : IDisposable
    {
        private readonly KeyValuePair<string, Exception> m_mapping;

        public NativeExceptionHelper(KeyValuePair<string, Exception> mapping)
        {
            m_mapping = mapping;
        }

        /// <summary>Stand-in plumbing: the host's native code raises the named exception.</summary>
        public void Raise(string nativeExceptionName)
        {
            throw nativeExceptionName == m_mapping.Key ? m_mapping.Value : new Autodesk.Revit.Exceptions.InvalidOperationException(nativeExceptionName);
        }

        public void Dispose()
        {
        }
    }
}
