/// <summary>
/// 56-byte sequential native C++ class layout; one long field is its only declared member.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 56 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct tagTVITEMW
{
#region Fields
long m_data;
#endregion
}
