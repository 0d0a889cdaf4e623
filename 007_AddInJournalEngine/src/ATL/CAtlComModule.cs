/*
 * Reserves 72 sequential bytes for a native C++ class; one long field covers the first eight.
 */
namespace ATL {
    [global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 72 )]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct CAtlComModule
{
#region Fields
long m_data;
#endregion
}
}
