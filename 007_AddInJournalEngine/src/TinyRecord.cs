/// <summary>
/// 12-byte sequential native C++ class layout whose only declared field is a leading int.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 12 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct TinyRecord
{
#region Fields
int m_data;
#endregion
}
