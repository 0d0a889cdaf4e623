/// <summary>
/// Reserves 117 sequential bytes for a native C++ class; one long field names the first eight of
/// them.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 117 )]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct LargeRecord
{
#region Fields
long m_data;
#endregion
}
