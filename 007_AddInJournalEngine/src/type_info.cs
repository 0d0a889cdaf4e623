/// <summary>
/// Reserves 24 sequential bytes for a native C++ class; only a leading long field is declared.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 24 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct type_info
{
#region Fields
long m_data;
#endregion
}
