/*
 * Eight-byte opaque native value whose FreeBuffer passes a pointer to it on to
 * NativeModule.FreeNativeHandle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandle8
{
    private long m_value;

    [SpecialName]
    public static unsafe void FreeBuffer(NativeHandle8* self)
    {
        NativeModule.FreeNativeHandle(self);
    }
}
