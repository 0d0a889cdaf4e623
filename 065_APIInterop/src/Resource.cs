/*
 * Declares two opaque native values, an 8-byte AString and a 16-byte ResourceId. Each has a static
 * method that takes a pointer to the value and hands it to NativeModule to destroy or release.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;

#region AString
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct AString
{
    private long m_value;

    [SpecialName]
    unsafe public static void DestroyNative(AString* self)
    {
        NativeModule.DestroyAString(self);
    }
} // end AString
#endregion AString

#region ResourceId
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct ResourceId
{
    private long m_value;

    [SpecialName]
    unsafe public static void ReleaseHandle(ResourceId* self)
    {
        NativeModule.ReleaseResourceId(self);
    }
} // end ResourceId struct
#endregion ResourceId
