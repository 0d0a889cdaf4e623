/// <summary>
/// 20-byte sequential native C++ class layout; its one declared field is a leading int.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 20 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct SmallIntRecord
{
#region Fields
int m_data;
#endregion
}
