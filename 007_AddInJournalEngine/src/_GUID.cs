/// <summary>
/// Reserves 16 sequential bytes for a native C++ class; one int field names the first four.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 16 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct _GUID
{
#region Fields
int m_data;
#endregion
}
