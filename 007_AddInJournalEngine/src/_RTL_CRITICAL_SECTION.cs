/// <summary>
/// 40-byte sequential native C++ class layout with one leading long field declared.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 40 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
#region Fields
long m_data;
#endregion
}
