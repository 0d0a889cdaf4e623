/*
 * Declares fixed-size opaque value types that stand for native C++ objects on the managed side.
 * Each type's byte size comes from StructLayout's Size, and its single private field is never read
 * by any member. The NativeBlock types also carry UnsafeValueType, which marks them as possibly
 * holding an overflowable buffer so the runtime can apply stack-protection checks. The
 * NativeIntBlock types hold an int field instead and omit that attribute.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size 30 reserves at least 30 bytes, more than the 8 its long field needs; every block below
/// follows the same pattern with its own size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 30)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock30
{
    /// <summary>
    /// Private and unused by any member; its only effect is to give the struct the alignment of a
    /// long.
    /// </summary>
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock32
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 33)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock33
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 34)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock34
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock36
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 37)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock37
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock38
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock40
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 41)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock41
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 42)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock42
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock43
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock44
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 46)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock46
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 47)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock47
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock48
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 49)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock49
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 50)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock50
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 52)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock52
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 61)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock61
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 66)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock66
{
    private long m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 67)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock67
{
    private long m_value;
}

/// <summary>
/// At 93 bytes this is the largest block in this set.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 93)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock93
{
    private long m_value;
}

/// <summary>
/// The int-field blocks carry no UnsafeValueType, so no overrun guard is requested for them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeIntBlock20A
{
    private int m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeIntBlock28A
{
    private int m_value;
}

/// <summary>
/// Same 20-byte size as NativeIntBlock20A but a distinct type, so one cannot be assigned to the
/// other without a pointer cast.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeIntBlock20B
{
    private int m_value;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeIntBlock28B
{
    private int m_value;
}
