/*
 * Thirty-two-byte opaque native block whose CopyConstruct copies source into target through
 * NativeModule.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct NativeCopyBlock32
    {
        private long m_value;

        [SpecialName]
        public static unsafe void CopyConstruct(NativeCopyBlock32* target, NativeCopyBlock32* source)
        {
            // A null target skips the native call, so nothing is copied.
            if (target != null)
            {
                NativeModule.CopyNativeBlock32(target, source);
            }
        }
    }
}
