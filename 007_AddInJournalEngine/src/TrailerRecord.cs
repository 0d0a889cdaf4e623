/// <summary>
/// Reserves 44 sequential bytes for a native C++ class; a single long field occupies the first
/// eight.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 44 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct TrailerRecord
{
#region Fields
long m_data;
#endregion
}
