/*
 * Sixteen-byte opaque native record whose Reset takes a pointer to one and leaves it untouched.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeLayouts
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct NativeRecord16
    {
        private long m_value;

        [SpecialName]
        public static unsafe void Reset(NativeRecord16* self)
        {
        }
    }
}
