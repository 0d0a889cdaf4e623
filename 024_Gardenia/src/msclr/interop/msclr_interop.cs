using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace msclr.interop
{
    /// <summary>
    /// Base context node class.
    /// </summary>
    internal class context_node_base
    {
        /// <summary>
        /// Shared by every context node; nothing shown here reads or changes it.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    /// <summary>
    /// Context node that frees memory that has been allocated for an ANSI char string.
    /// </summary>
    internal class NativeHandle : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void ReleaseOnDispose()
        {
            Module1.cnn((void*)_ptr);
            GC.KeepAlive(this);
        }

        private unsafe void ReleaseOnFinalize()
        {
            Module1.cnn((void*)_ptr);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// disposing is true when called from Dispose() and false otherwise. Both branches pass the same
        /// pointer to Module1.cnn.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Module1.cnn((void*)_ptr);
                GC.KeepAlive(this);
            }
            else
            {
                ReleaseOnFinalize();
            }
        }

        public void Dispose()
        {
            // SuppressFinalize runs only after the native release, so a throw from release leaves
            // finalization in place.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Context node that converts a String^ to a UTF16 char string.
    /// </summary>
    internal partial class UnmanagedUnicodeString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnmanagedUnicodeString(char** _to_object, string _from_object)
        {
            // StringToHGlobalUni copies the string and adds a terminating null, so native code
            // reads a null-terminated buffer. A null string gives IntPtr.Zero, and *_to_object is
            // then null.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
        }

        private void ReleaseOnDispose() => cse();

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                cse();
            }
            else
            {
                cse();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Marshaling context class that holds a cleanup list.
    /// </summary>
    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp()
        {
            foreach (var item in _clean_up_list)
            {
                if (item is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Context node that converts a std::string to a System::String and frees memory allocated for the std::string.
    /// </summary>
    internal partial class NativeStdHandle : context_node_base, IDisposable
    {
        private unsafe std.bo* toPtr;

        private void ReleaseOnDispose() => csh();

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                csh();
            }
            else
            {
                csh();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
