/*
 * Declares a 32-byte native value buffer. CopyFrom forwards to Module1.die only when the
 * destination pointer is non-null, and a null destination does nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable CA1050

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [UnsafeValueType]
    [NativeCppClass]
    internal unsafe struct NativeValueBuffer
    {
        private long _data;

        [SpecialName]
        public static void CopyFrom(NativeValueBuffer* destination, NativeValueBuffer* source)
        {
            if (destination != null)
            {
                Module1.die(destination, source);
            }
        }
    }
}
