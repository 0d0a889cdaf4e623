/// <summary>
/// 28-byte sequential native C++ class layout whose one declared field is an int.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 28 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct CompactRecord
{
#region Fields
int m_data;
#endregion
}
