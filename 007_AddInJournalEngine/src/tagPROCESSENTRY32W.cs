/// <summary>
/// Reserves 568 sequential bytes for a native C++ class; code sees only a leading long field.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 568 )]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct tagPROCESSENTRY32W
{
#region Fields
long m_data;
#endregion
}
