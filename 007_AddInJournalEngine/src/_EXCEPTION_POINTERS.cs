/// <summary>
/// 16-byte sequential native C++ class layout with a single leading long field.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 16 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
#region Fields
long m_data;
#endregion
}
