/// <summary>
/// 64-byte sequential native C++ class layout; only its first two bytes are declared, as one short
/// field.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 64 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct _IMAGE_DOS_HEADER
{
#region Fields
short m_data;
#endregion
}
