
/// <summary>
/// Native C++ class marker with no fields of its own; it nests ClassPre, a 512-byte sequential
/// layout declaring only a leading short.
/// </summary>
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct STLFind
{
    [global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 512 )]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.CLSCompliant ( false )]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    public struct ClassPre
{
#region Fields
short m_data;
#endregion
}
}
