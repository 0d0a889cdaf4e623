/// <summary>
/// 52-byte sequential value type marked as a native C++ class; just the first four bytes are named,
/// by one int field.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout ( (global::System.Runtime.InteropServices.LayoutKind.Sequential), Size = 52 )]
[global::System.Runtime.CompilerServices.UnsafeValueType]
[global::System.Runtime.CompilerServices.NativeCppClass]
internal struct _BY_HANDLE_FILE_INFORMATION
{
#region Fields
int m_data;
#endregion
}
