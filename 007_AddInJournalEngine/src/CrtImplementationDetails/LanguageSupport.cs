/*
 * An eight-byte value type with sequential layout that holds only a single long field.
 */
namespace CrtImplementationDetails {
    [global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 8 )]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct LanguageSupport
{
#region Fields
long m_data;
#endregion
}
}
