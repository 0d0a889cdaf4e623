/// <summary>
/// Reserves 56 bytes in sequential layout for a native C++ class, with one long field at the start.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 56 )]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct ExtendedRecord
{
#region Fields
long m_data;
#endregion
}
