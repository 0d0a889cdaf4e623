/// <summary>
/// 48-byte sequential native C++ class layout with a single declared long at its start.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 48 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct tagMSG
{
#region Fields
long m_data;
#endregion
}
