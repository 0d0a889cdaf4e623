/// <summary>
/// Sequential 24-byte native C++ class layout; its sole declared field is a long.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 24 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct _SECURITY_ATTRIBUTES
{
#region Fields
long m_data;
#endregion
}
