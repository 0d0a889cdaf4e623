/*
 * Reserves 96 bytes in sequential layout for a native C++ class; only the first eight have a
 * declared field.
 */
namespace ATL {
    [global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 96 )]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct CAtlBaseModule
{
#region Fields
long m_data;
#endregion
}
}
