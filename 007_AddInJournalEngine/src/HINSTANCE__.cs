/*
 * Declares a four-byte sequential native C++ class layout whose single field is an int.
 */
using System.Windows.Shell;

[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 4 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct HINSTANCE__
{
#region Fields
int m_data;
#endregion
}
