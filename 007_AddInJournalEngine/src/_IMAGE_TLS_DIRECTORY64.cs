/// <summary>
/// Reserves 40 sequential bytes for a native C++ class; a single int field covers only the first
/// four.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 40 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct _IMAGE_TLS_DIRECTORY64
{
#region Fields
int m_data;
#endregion
}
