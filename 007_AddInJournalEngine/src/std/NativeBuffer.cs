/*
 * A sixty-four-byte value type with sequential layout. Its UnloadModule reinterprets a pointer to
 * it as a NativeModule pointer and passes that to Module1.mo.
 */
namespace std {
    [global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 64 )]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct NativeBuffer
{
#region Fields
long m_data;
#endregion

#region Methods
[global::System.Runtime.CompilerServices.SpecialName]
public static unsafe void UnloadModule ( global::std.NativeBuffer* buffer )
{
global::Module1.mo((global::NativeModule*)(buffer));
}
#endregion

}
}
