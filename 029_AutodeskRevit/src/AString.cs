/*
 * Holds an eight-byte native string value; Release hands its pointer to Module1.DestroyAString.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AString
{
  private long m_value;

  public static unsafe void Release(
    AString* str)
  {
    Module1.DestroyAString(str);
  }
}
