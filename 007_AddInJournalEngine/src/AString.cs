/// <summary>
/// Sequential 8-byte value type flagged as a native C++ class, holding a single long field.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 8 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct AString
{
#region Fields
long m_data;
#endregion
}
