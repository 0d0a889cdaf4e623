/*
 * Reserves 64 sequential bytes for a native C++ class; one long field names the first eight.
 */
namespace ATL {
    [global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 64 )]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct _ATL_OBJMAP_ENTRY110
{
#region Fields
long m_data;
#endregion
}
}
