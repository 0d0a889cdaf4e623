/// <summary>
/// 47-byte sequential native C++ class layout; the size is fixed and only a leading long is
/// declared.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 47 )]
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.CompilerServices.UnsafeValueType]
internal struct PaddedRecord
{
#region Fields
long m_data;
#endregion
}
