/*
 * Managed wrappers over native alignment objects: change-region records (GeomLoc,
 * SourceChangeRegionInfo), horizontal and vertical curves, the curve-concept callback types, a
 * solver handle, and tolerance-based double comparisons. Every wrapper class holds one native
 * pointer. A wrapper either borrows that pointer, through the pointer constructor or
 * __CreateInstance, or owns it when one of its managed constructors allocated it, and
 * __ownsNativeInstance records which. Members pass the pointer to functions in
 * __GardeniaAlignmentCLRModuleIncomplete, or read fields at fixed offsets, then call GC.KeepAlive
 * so the wrapper cannot be collected while native code still uses the pointer. Allocating
 * constructors take a raw block from new_, construct into it in place, and hand it back to delete
 * with the same byte count if construction throws.
 */
namespace Gardenia.AlignmentCLR.ChangeInfo
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment.ChangeInfo;

    public unsafe partial class GeomLoc : ICppInstance, IDisposable
    {
        /// <summary>
        /// Native object this wrapper reads and writes through; every member dereferences it, so it
        /// must stay valid for the wrapper's lifetime.
        /// </summary>
        private unsafe global::Gardenia.Alignment.ChangeInfo.GeomLoc* __nativeInstance;

        /// <summary>
        /// True only when this wrapper allocated the native object itself (copy constructor); false
        /// for wrappers built around an existing pointer.
        /// </summary>
        protected bool __ownsNativeInstance;

        /// <summary>
        /// The setter replaces the wrapped object without touching __ownsNativeInstance, so a
        /// wrapper built by the copy constructor keeps reporting ownership even after it has been
        /// pointed at a borrowed object.
        /// </summary>
        public unsafe global::Gardenia.Alignment.ChangeInfo.GeomLoc* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        /// <summary>
        /// The IntPtr form of the native pointer; GC.KeepAlive keeps the wrapper reachable until
        /// the pointer has been read or written.
        /// </summary>
        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.ChangeInfo.GeomLoc*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copy constructor: allocates an 80-byte native block and copy-constructs the native
        /// object from the one wrapped by other, so the copy is owned independently.
        /// </summary>
        public unsafe GeomLoc(global::Gardenia.AlignmentCLR.ChangeInfo.GeomLoc other)
        {
            // Ownership is recorded before the null check. When other is null the constructor
            // throws, so no caller ever gets that half-built wrapper.
            __ownsNativeInstance = true;
            // The native copy constructor takes a C++ reference, so a null wrapper cannot be
            // passed through.
            if (ReferenceEquals(other, null))
                throw new global::System.ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            // The source pointer is taken before allocating, so the raw block from new_ is the
            // only resource the catch below may have to release.
            var nativeOther = other.__nativeInstance;
            // 80 is the byte size of the native GeomLoc block. The same literal is passed to
            // delete in the catch, so the two numbers must always change together.
            var ret = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.new_(80);
            Gardenia.Alignment.ChangeInfo.GeomLoc* __result0;
            try
            {
                // When the allocation returns null, the wrapper ends up holding a null pointer
                // instead of throwing here.
                if (ret != null)
                    __result0 = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GeomLoc0(ret, nativeOther);
                
                else
                    __result0 = null;
            }
            catch (global::System.Exception)
            {
                // Frees the raw block if the native constructor throws, so a half-built object
                // does not leak; the exception is then rethrown unchanged.
                global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.delete(ret, 80);
                // A bare throw keeps the original stack trace, so callers see the native
                // constructor's failure and not an error from this wrapper.
                throw;
            }
            // Assigned only after the try has finished. If new_ returned null, this stores null,
            // and the DistAlong accessors would then dereference a null pointer.
            __nativeInstance = __result0;
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Wraps an existing native object without taking ownership; the caller keeps
        /// responsibility for its lifetime.
        /// </summary>
        public unsafe GeomLoc(global::Gardenia.Alignment.ChangeInfo.GeomLoc* native)
        {
            // The pointer is borrowed: nothing here allocates it, and the false flag marks that
            // the caller controls the native object's lifetime.
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        /// <summary>
        /// IntPtr overload for interop code. It casts back to a typed pointer and borrows through
        /// the pointer constructor, so IntPtr.Zero gives a wrapper over null and not an exception.
        /// </summary>
        public static unsafe GeomLoc __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.ChangeInfo.GeomLoc((global::Gardenia.Alignment.ChangeInfo.GeomLoc*) native);
        }

        /// <summary>
        /// Reads and writes the double at offset 0 of the native object directly, with no native
        /// call; this depends on DistAlong being the first field of the native layout.
        /// </summary>
        public unsafe double DistAlong
        {
            get
            {
                // No native call is made. The first eight bytes of the native object are
                // reinterpreted as a double, so a layout change on the native side would silently
                // return another field's bits.
                return (*((double*) ((global::Gardenia.Alignment.ChangeInfo.GeomLoc*) __nativeInstance)));
            }

            // Writes straight into the native object's first eight bytes. No native setter runs,
            // so any checks the native type makes on assignment are bypassed.
            set
            {
                (*((double*) ((global::Gardenia.Alignment.ChangeInfo.GeomLoc*) __nativeInstance)))=value;
            }
        }

        /// <summary>
        /// Native cleanup runs only when called through Dispose(); there is no finalizer path here,
        /// so an undisposed owning wrapper keeps its native block.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // With disposing false nothing runs. A wrapper reached only through a finalizer path
            // therefore never releases native memory from here.
            if (disposing)
            {
                // DestroyNativeInstance is reached for owning and borrowed wrappers alike. Any
                // difference in what it releases has to come from __ownsNativeInstance, not from
                // this check.
                DestroyNativeInstance();
            }
        }

        /// <summary>
        /// SuppressFinalize keeps a finalizer from cleaning up a second time after an explicit
        /// Dispose.
        /// </summary>
        public unsafe void Dispose()
        {
            // The order matters: native cleanup first, then SuppressFinalize, so a finalizer is
            // only suppressed once the cleanup call has returned without throwing.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    public unsafe partial class SourceChangeRegionInfo : ICppInstance, IDisposable
    {
        /// <summary>
        /// IsValid dereferences this pointer directly with no native call, so it must not be null
        /// whenever that property is read.
        /// </summary>
        private unsafe global::Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo* __nativeInstance;

        /// <summary>
        /// True for the copy and default constructors, which allocate with new_. False for the
        /// pointer constructor and __CreateInstance, which borrow.
        /// </summary>
        protected bool __ownsNativeInstance;

        public unsafe global::Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copy constructor: allocates 104 bytes and copy-constructs the native region info from
        /// other's native object.
        /// </summary>
        public unsafe SourceChangeRegionInfo(global::Gardenia.AlignmentCLR.ChangeInfo.SourceChangeRegionInfo other)
        {
            // As in GeomLoc, ownership is set before the null check. A null other throws before
            // anything is allocated.
            __ownsNativeInstance = true;
            if (ReferenceEquals(other, null))
                throw new global::System.ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            // Passed to SourceChangeRegionInfo0 as the source the native copy constructor reads
            // from. The new block is built from it and does not share storage with it.
            var nativeOther = other.__nativeInstance;
            // 104 is the byte size of the native block. It must match the count given to delete in
            // this constructor's catch block and in the default constructor.
            var ret = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.new_(104);
            Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo* __result0;
            try
            {
                // A null block skips construction and leaves the wrapper holding null without
                // throwing. A later IsValid read would then dereference null.
                if (ret != null)
                    __result0 = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.SourceChangeRegionInfo0(ret, nativeOther);
                
                else
                    __result0 = null;
            }
            catch (global::System.Exception)
            {
                // Releases the 104-byte block if native construction throws, then rethrows.
                global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.delete(ret, 104);
                // Rethrows unchanged after the block is freed, so no wrapper is returned and the
                // 104 bytes do not leak.
                throw;
            }
            // Set only on success. Ownership was already recorded at the top, so this wrapper is
            // responsible for the block from here on.
            __nativeInstance = __result0;
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Default constructor: allocates 104 bytes and runs the native default constructor; the
        /// resulting wrapper owns the object.
        /// </summary>
        public unsafe SourceChangeRegionInfo()
        {
            // The default constructor owns its block just like the copy constructor. Both rely on
            // DestroyNativeInstance for release when Dispose is called.
            __ownsNativeInstance = true;
            // Same 104-byte size as the copy constructor. Each allocation pairs with a delete of
            // the same size in its own catch.
            var ret = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.new_(104);
            Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo* __result0;
            try
            {
                // SourceChangeRegionInfo1 runs the native default constructor in place on the raw
                // block. Its return value becomes the stored pointer.
                if (ret != null)
                    __result0 = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.SourceChangeRegionInfo1(ret);
                
                else
                    __result0 = null;
            }
            catch (global::System.Exception)
            {
                // Frees the raw block if native default construction throws, then lets the
                // exception propagate with its original stack trace.
                global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.delete(ret, 104);
                throw;
            }
            // A null result from a failed allocation is stored as is. The wrapper still reports
            // ownership of a null pointer.
            __nativeInstance = __result0;
            global::System.GC.KeepAlive(this);
        }

        public unsafe SourceChangeRegionInfo(global::Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo* native)
        {
            // Borrowed: the caller keeps the native region info alive for as long as this wrapper,
            // or any copy made from it, is read.
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        /// <summary>
        /// Cast-and-wrap helper for IntPtr values. It borrows through the pointer constructor, so
        /// IntPtr.Zero becomes a wrapper over null.
        /// </summary>
        public static unsafe SourceChangeRegionInfo __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.ChangeInfo.SourceChangeRegionInfo((global::Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo*) native);
        }

        /// <summary>
        /// Reads the first byte of the native object directly; any nonzero value counts as true.
        /// This depends on the validity flag sitting at offset 0.
        /// </summary>
        public unsafe bool IsValid
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Example: a first byte of 1 or 2 both read as true, and only 0 reads as false.
                // Bytes after the first are never inspected.
                var ret = *(byte*) ((global::Gardenia.Alignment.ChangeInfo.SourceChangeRegionInfo*) __nativeInstance) != 0;
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Asks the native side whether the given distance along the curve falls inside the region
        /// of source changes.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool IsInSourceChangeRegion(double distance)
        {
            // The distance goes to the native function unchanged, and managed code applies no
            // range or sign check. The returned one-byte bool is passed straight through.
            var ret = global::Gardenia.AlignmentCLR.ChangeInfo.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.IsInSourceChangeRegion(__nativeInstance,
                distance);
            global::System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Only the explicit Dispose path reaches DestroyNativeInstance. A wrapper that is never
        /// disposed leaves its block allocated.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNativeInstance();
            }
        }

        public unsafe void Dispose()
        {
            // Cleanup runs before SuppressFinalize, and KeepAlive holds the wrapper until both
            // calls have returned.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}

namespace Gardenia.AlignmentCLR
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment;

    public unsafe partial class HCurve : ICppInstance, IDisposable
    {
        /// <summary>
        /// Horizontal-curve wrapper; it can only wrap an existing native pointer, so it never owns
        /// what it points to.
        /// </summary>
        private unsafe global::Gardenia.Alignment.HCurve* __nativeInstance;

        /// <summary>
        /// Set false by the pointer constructor, which is the only constructor declared in this
        /// part of HCurve.
        /// </summary>
        protected bool __ownsNativeInstance;

        public unsafe global::Gardenia.Alignment.HCurve* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.HCurve*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Borrows the native curve. The caller must keep it alive while this wrapper, or anything
        /// returned from it, is used.
        /// </summary>
        public unsafe HCurve(global::Gardenia.Alignment.HCurve* native)
        {
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        public static unsafe HCurve __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.HCurve((global::Gardenia.Alignment.HCurve*) native);
        }

        /// <summary>
        /// The native curve type is turned into the managed HCurveType by numeric cast. Both enums
        /// must keep the same underlying values, because the cast does not check that the value is
        /// a defined member.
        /// </summary>
        public unsafe HCurveType HCurveType
        {
            get
            {
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetType0(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return (global::Gardenia.AlignmentCLR.HCurveType) ret;
            }
        }

        /// <summary>
        /// Raw integer curve type from the native side, separate from the typed HCurveType enum
        /// above.
        /// </summary>
        public unsafe int CurveType
        {
            get
            {
                // Returns the plain int from GetCurveType3 with no enum conversion, so a caller
                // can see values that have no HCurveType member.
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetCurveType3(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe double Length
        {
            get
            {
                // Each read calls GetLength2 again. Nothing is cached on the managed side, so the
                // value follows any change made by Shorten, Offset or SetHcurveGeometry.
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetLength2(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe bool IsValid
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                var ret =
                    global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetIsValid3(__nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe bool Reverse
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // Getter only. The flag comes from GetReverse3 on every read, and this wrapper
                // offers no setter for it.
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetReverse3(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe bool MirrorOverYAxis
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                var ret =
                    global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetMirrorOverYAxis2(
                        __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Two null references compare equal and a single null compares unequal; otherwise equality
        /// is decided by the native operator, not by pointer identity.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static unsafe bool operator ==(HCurve __op, HCurve other)
        {
            // The null checks run before any pointer is read, so the native equality operator only
            // ever receives pointers taken from two existing wrappers.
            bool opIsNull = ReferenceEquals(__op, null);
            bool otherIsNull = ReferenceEquals(other, null);
            // Example: null == null gives true, and curve == null or null == curve gives false,
            // with no native call in any of these cases.
            if (opIsNull || otherIsNull)
                return opIsNull && otherIsNull;

            // Two different wrappers can compare equal here, because their native objects are
            // compared by value. Reference identity of the wrappers is never used.
            var native0 = __op.__nativeInstance;
            var native1 = other.__nativeInstance;
            return global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.EqualityOp0(native0,
                native1);
        }

        /// <summary>
        /// A non-HCurve argument makes the cast throw InvalidCastException instead of returning
        /// false.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // Dispatches to the static == above. Because this is never null inside an instance
            // method, a null obj always gives false.
            return this == (global::Gardenia.AlignmentCLR.HCurve) obj;
        }

        /// <summary>
        /// Mirrors ==; when neither side is null, the result comes from the native inequality
        /// operator.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static unsafe bool operator !=(HCurve __op, HCurve other)
        {
            bool opIsNull = ReferenceEquals(__op, null);
            bool otherIsNull = ReferenceEquals(other, null);
            // Example: curve != null gives true and null != null gives false. These cases are
            // settled without calling native code.
            if (opIsNull || otherIsNull)
                return !(opIsNull && otherIsNull);

            var native0 = __op.__nativeInstance;
            var native1 = other.__nativeInstance;
            // Uses InequalityOp0 and does not negate ==, so == and != agree only as far as the two
            // native operators agree.
            return global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.InequalityOp0(native0,
                native1);
        }

        /// <summary>
        /// Exchanges contents with other at the native level; both wrappers keep their own
        /// pointers.
        /// </summary>
        public unsafe void Swap(global::Gardenia.AlignmentCLR.HCurve other)
        {
            // Checked before any native call because Swap0 takes a C++ reference. Swapping a curve
            // with itself passes the same pointer twice.
            if (ReferenceEquals(other, null))
                throw new global::System.ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            // Read only after the null check, so this line never dereferences a null wrapper. The
            // pointer inside it may still be null if it was set that way.
            var nativeOther = other.__nativeInstance;
            global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.Swap0(__nativeInstance, nativeOther);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the geometry of other into this curve on the native side; other must be non-null
        /// because the native side takes a reference.
        /// </summary>
        public unsafe void SetHcurveGeometry(global::Gardenia.AlignmentCLR.HCurve other)
        {
            if (ReferenceEquals(other, null))
                throw new global::System.ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            var nativeOther = other.__nativeInstance;
            global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.SetHCurveGeometry0(__nativeInstance,
                nativeOther);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Shortens by dist at the start when shortenStart is true, otherwise at the end; the
        /// native result reports success.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Shorten(double dist, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool shortenStart)
        {
            // shortenStart is marshalled as a one-byte bool. Example: Shorten(5.0, false) asks the
            // native side to shorten by 5.0 at the end; a false return means the native call
            // reported failure.
            var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.Shorten0(__nativeInstance,
                dist,
                shortenStart);
            global::System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Offsets the curve by the given distance; returns false when the native offset fails.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Offset(double offset)
        {
            // The offset value goes through unchanged, and managed code does not interpret its
            // sign. The curve is changed in place, with no copy made.
            var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.Offset0(__nativeInstance,
                offset);
            global::System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Cleanup runs only for explicit disposal. Because HCurve wrappers borrow their pointer,
        /// DestroyNativeInstance is reached with __ownsNativeInstance false.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNativeInstance();
            }
        }

        public unsafe void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Delegate for a native callback that takes two strings and returns a string, marshalled
        /// with Cdecl.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate string
            Func_Std_BasicString___Internalc__N_std_S_basic_string__C___N_std_S_char_traits__C___N_std_S_allocator__C_IntPtr_IntPtr_IntPtr(
                global::System.IntPtr __instance, string arg1, string arg2);
    }
}

namespace Gardenia.AlignmentCLR.PrivateCurve
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment.PrivateCurve;

    public unsafe partial class HCurveConcept : ICppInstance, IDisposable
    {
        /// <summary>
        /// Stays null for wrappers from the parameterless and copy constructors until NativePtr or
        /// __Instance assigns it. Only the pointer constructor sets it at creation.
        /// </summary>
        private unsafe global::Gardenia.Alignment.PrivateCurve.HCurveConcept* __nativeInstance;

        protected bool __ownsNativeInstance;

        public unsafe global::Gardenia.Alignment.PrivateCurve.HCurveConcept* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.PrivateCurve.HCurveConcept*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Sets the ownership flag but allocates nothing, so the native pointer stays null until
        /// something assigns it.
        /// </summary>
        public HCurveConcept()
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// Copy constructor that copies nothing from other; the new wrapper's native pointer is left
        /// null.
        /// </summary>
        public HCurveConcept(global::Gardenia.AlignmentCLR.PrivateCurve.HCurveConcept other)
        {
            // other is never read, so passing null does not throw here, unlike the copy
            // constructors of GeomLoc and SourceChangeRegionInfo.
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// Borrowed pointer: the false flag marks that the native concept object belongs to the
        /// caller.
        /// </summary>
        public unsafe HCurveConcept(global::Gardenia.Alignment.PrivateCurve.HCurveConcept* native)
        {
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        public static unsafe HCurveConcept __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.PrivateCurve.HCurveConcept((global::Gardenia.Alignment.PrivateCurve.HCurveConcept*) native);
        }

        /// <summary>
        /// For a wrapper whose pointer was never assigned, Dispose still calls
        /// DestroyNativeInstance, with a null __nativeInstance.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNativeInstance();
            }
        }

        public unsafe void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Delegate signatures match the native concept's function table; each takes the instance
        /// pointer first and uses Cdecl.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate global::Gardenia.Alignment.HCurveType
            Func_GardeniaAlignment_Gardenia_Alignment_HCurveType_IntPtr(global::System.IntPtr __instance);

        /// <summary>
        /// Callback that returns a StatusCode for an instance and one double. The result can be
        /// tested with Alignment3d.succeeded and Alignment3d.warning.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate global::Gardenia.Alignment.StatusCode
            Func_GardeniaAlignment_Gardenia_Alignment_StatusCode_IntPtr_double(global::System.IntPtr __instance, double arg1);

        /// <summary>
        /// The bool return is marshalled as one byte (U1), matching the one-byte size of a C++
        /// bool, not the four-byte default for bool.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe delegate bool Func_bool_IntPtr(global::System.IntPtr __instance);

        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe delegate bool Func_bool_IntPtr_double(global::System.IntPtr __instance, double arg1);

        /// <summary>
        /// Both the return value and the second argument use one-byte bool marshalling, so the
        /// native signature must take and return a one-byte bool.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe delegate bool Func_bool_IntPtr_double_bool(global::System.IntPtr __instance, double arg1,
            [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool arg2);

        /// <summary>
        /// Getter-style callbacks that take only the instance pointer, returning a double here and
        /// an int in the next delegate.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate double Func_double_IntPtr(global::System.IntPtr __instance);

        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate int Func_int_IntPtr(global::System.IntPtr __instance);
    }
}

namespace Gardenia.AlignmentCLR
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment;

    public unsafe partial class VCurve : ICppInstance, IDisposable
    {
        /// <summary>
        /// Vertical-curve wrapper; like HCurve, it only wraps an existing native pointer without
        /// owning it.
        /// </summary>
        private unsafe global::Gardenia.Alignment.VCurve* __nativeInstance;

        /// <summary>
        /// Set false by the pointer constructor, which is the only constructor declared in this
        /// part of VCurve.
        /// </summary>
        protected bool __ownsNativeInstance;

        public unsafe global::Gardenia.Alignment.VCurve* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.VCurve*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Borrows the native curve, in the same way as HCurve. The caller keeps the native object
        /// alive while the wrapper is used.
        /// </summary>
        public unsafe VCurve(global::Gardenia.Alignment.VCurve* native)
        {
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        public static unsafe VCurve __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.VCurve((global::Gardenia.Alignment.VCurve*) native);
        }

        /// <summary>
        /// Numeric cast to the managed VCurveType. The managed and native enum values must stay
        /// aligned, because the cast accepts any integer.
        /// </summary>
        public unsafe VCurveType VCurveType
        {
            get
            {
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetType1(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return (global::Gardenia.AlignmentCLR.VCurveType) ret;
            }
        }

        /// <summary>
        /// Raw int from GetCurveType1, unlike the typed VCurveType above, so values with no enum
        /// member still come through.
        /// </summary>
        public unsafe int CurveType
        {
            get
            {
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetCurveType1(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Length measured along the horizontal projection, as reported by the native side.
        /// </summary>
        public unsafe double HorizontalLength
        {
            get
            {
                var ret =
                    global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetHorizontalLength0(
                        __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe VerticalGradeChangeType GradeChangeType
        {
            get
            {
                // Cast by number to VerticalGradeChangeType. C# does not check that the value is a
                // defined member, so an unknown native value passes through as an undefined enum
                // value.
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetGradeChangeType0(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return (global::Gardenia.AlignmentCLR.VerticalGradeChangeType) ret;
            }
        }

        public unsafe double GradeIn
        {
            get
            {
                // The incoming grade is returned exactly as the native side reports it. Managed
                // code does no unit or sign conversion, and the same holds for GradeOut.
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetGradeIn0(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe double GradeOut
        {
            get
            {
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetGradeOut0(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe bool IsValid
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                var ret =
                    global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetIsValid2(__nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe bool Reverse
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetReverse2(
                    __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        public unsafe bool MirrorOverYAxis
        {
            [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                var ret =
                    global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.GetMirrorOverYAxis3(
                        __nativeInstance);
                global::System.GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Null handling matches HCurve: two nulls are equal; otherwise the native operator
        /// decides.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static unsafe bool operator ==(VCurve __op, VCurve other)
        {
            bool opIsNull = ReferenceEquals(__op, null);
            bool otherIsNull = ReferenceEquals(other, null);
            if (opIsNull || otherIsNull)
                return opIsNull && otherIsNull;

            var native0 = __op.__nativeInstance;
            var native1 = other.__nativeInstance;
            return global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.EqualityOp1(native0,
                native1);
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // A non-VCurve obj throws InvalidCastException from the cast. A null obj reaches == as
            // a null operand and gives false.
            return this == (global::Gardenia.AlignmentCLR.VCurve) obj;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static unsafe bool operator !=(VCurve __op, VCurve other)
        {
            bool opIsNull = ReferenceEquals(__op, null);
            bool otherIsNull = ReferenceEquals(other, null);
            // Example: vc != null gives true and null != null gives false, both decided before any
            // native call.
            if (opIsNull || otherIsNull)
                return !(opIsNull && otherIsNull);

            var native0 = __op.__nativeInstance;
            var native1 = other.__nativeInstance;
            // Uses InequalityOp1 and does not negate ==, so the two operators agree only if the
            // native ones do.
            return global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.InequalityOp1(native0,
                native1);
        }

        public unsafe void Swap(global::Gardenia.AlignmentCLR.VCurve other)
        {
            // Rejected because Swap1 takes a reference. The curve contents are exchanged natively,
            // and each wrapper keeps its own pointer.
            if (ReferenceEquals(other, null))
                throw new global::System.ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            var nativeOther = other.__nativeInstance;
            global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.Swap1(__nativeInstance, nativeOther);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Moves the curve along x by distance; there is no result, so failures are not reported.
        /// </summary>
        public unsafe void OffsetX(double distance)
        {
            global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.OffsetX0(__nativeInstance, distance);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Trims to the given distance, at the start when trimStart is true and at the end
        /// otherwise; returns the native success flag.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool TrimTo(double distance, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool trimStart)
        {
            // trimStart goes as a one-byte bool. Example: TrimTo(20.0, true) trims at the start. A
            // false return means the native trim did not succeed, and the curve state is whatever
            // the native call left.
            var ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.TrimTo0(__nativeInstance,
                distance,
                trimStart);
            global::System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Copies the geometry of other into this curve; other cannot be null.
        /// </summary>
        public unsafe void SetVcurveGeometry(global::Gardenia.AlignmentCLR.VCurve other)
        {
            if (ReferenceEquals(other, null))
                throw new global::System.ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            var nativeOther = other.__nativeInstance;
            global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.SetVCurveGeometry0(__nativeInstance,
                nativeOther);
            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Cleanup runs only when called from Dispose(), with __ownsNativeInstance false for
        /// wrappers built from a pointer.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNativeInstance();
            }
        }

        public unsafe void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}

namespace Gardenia.AlignmentCLR.PrivateCurve
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment.PrivateCurve;

    public unsafe partial class VCurveConcept : ICppInstance, IDisposable
    {
        /// <summary>
        /// Null for the parameterless and copy constructors until NativePtr or __Instance assigns
        /// it. Only the pointer constructor gives it a value at creation.
        /// </summary>
        private unsafe global::Gardenia.Alignment.PrivateCurve.VCurveConcept* __nativeInstance;

        protected bool __ownsNativeInstance;

        public unsafe global::Gardenia.Alignment.PrivateCurve.VCurveConcept* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.PrivateCurve.VCurveConcept*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Allocates nothing; the native pointer stays null.
        /// </summary>
        public VCurveConcept()
        {
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// Copy constructor that ignores other and leaves the native pointer null.
        /// </summary>
        public VCurveConcept(global::Gardenia.AlignmentCLR.PrivateCurve.VCurveConcept other)
        {
            // other is not read, so a null argument is accepted and the new wrapper is the same as
            // one from the parameterless constructor.
            __ownsNativeInstance = true;
        }

        /// <summary>
        /// Borrows the native concept. The caller keeps it alive for the wrapper's lifetime.
        /// </summary>
        public unsafe VCurveConcept(global::Gardenia.Alignment.PrivateCurve.VCurveConcept* native)
        {
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        public static unsafe VCurveConcept __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.PrivateCurve.VCurveConcept((global::Gardenia.Alignment.PrivateCurve.VCurveConcept*) native);
        }

        /// <summary>
        /// Reached with a null __nativeInstance when the pointer was never assigned after the
        /// parameterless or copy constructor.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNativeInstance();
            }
        }

        public unsafe void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Callback that takes the instance and a double and returns nothing, so the native side
        /// can report no failure through it.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate void Action_IntPtr_double(global::System.IntPtr __instance, double arg1);

        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate global::Gardenia.Alignment.VCurveType
            Func_GardeniaAlignment_Gardenia_Alignment_VCurveType_IntPtr(global::System.IntPtr __instance);

        /// <summary>
        /// Returns the native grade-change enum directly, whereas VCurve.GradeChangeType casts to
        /// the managed enum.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public unsafe delegate global::Gardenia.Alignment.VerticalGradeChangeType
            Func_GardeniaAlignment_Gardenia_Alignment_VerticalGradeChangeType_IntPtr(global::System.IntPtr __instance);

        /// <summary>
        /// The last argument is passed by reference and may be written by the native callee.
        /// </summary>
        [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe delegate bool Func_bool_IntPtr_double_doublePtr(global::System.IntPtr __instance, double arg1,
            [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.OutAttribute()] ref double arg2);
    }
}

namespace Gardenia.AlignmentCLR.CurveUtils
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment;

    /// <summary>
    /// Declares no members, so the class offers no operations and nothing to construct beyond the
    /// default instance.
    /// </summary>
    public unsafe class CurveUtils
    {
    }
}

namespace Gardenia.AlignmentCLR
{
    using global::System;
    using global::System.Runtime.InteropServices;
    using Gardenia.Alignment;

    public unsafe partial class HSolver : ICppInstance, IDisposable
    {
        /// <summary>
        /// Set by the pointer constructor or through NativePtr and __Instance. No constructor
        /// declared here allocates a solver, so the pointer is borrowed.
        /// </summary>
        private unsafe global::Gardenia.Alignment.HSolver* __nativeInstance;

        protected bool __ownsNativeInstance;

        public unsafe global::Gardenia.Alignment.HSolver* NativePtr
        {
            get
            {
                return __nativeInstance;
            }
            set
            {
                __nativeInstance = value;
            }
        }

        public virtual unsafe global::System.IntPtr __Instance
        {
            get
            {
                var ret = (global::System.IntPtr) __nativeInstance;
                global::System.GC.KeepAlive(this);
                return ret;
            }

            set
            {
                __nativeInstance = (global::Gardenia.Alignment.HSolver*) value;
                global::System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Borrowed solver pointer: the false flag marks that the native solver's lifetime stays
        /// with the caller.
        /// </summary>
        public unsafe HSolver(global::Gardenia.Alignment.HSolver* native)
        {
            __ownsNativeInstance = false;
            __nativeInstance = native;
        }

        public static unsafe HSolver __CreateInstance(global::System.IntPtr native)
        {
            return new global::Gardenia.AlignmentCLR.HSolver((global::Gardenia.Alignment.HSolver*) native);
        }

        /// <summary>
        /// Explicit disposal only. With a borrowed pointer, DestroyNativeInstance is reached with
        /// __ownsNativeInstance false.
        /// </summary>
        protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyNativeInstance();
            }
        }

        public unsafe void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}

namespace Gardenia.AlignmentCLR.MathUtils
{
    using global::System;
    using global::System.Runtime.InteropServices;

    /// <summary>
    /// Tolerance-based comparisons forwarded to the native library; the meaning of dTol is defined
    /// there.
    /// </summary>
    public unsafe class MathUtils
    {
        /// <summary>
        /// Static helpers with no native instance, so none of them calls GC.KeepAlive. The three
        /// doubles are passed by value in the order given.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyEqual(double dValue1, double dValue2, double dTol)
        {
            // dValue1, dValue2 and dTol go to the native side unchanged. Managed code does not
            // check whether dTol is negative or NaN.
            var __ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.FuzzyEqual0(
                dValue1,
                dValue2,
                dTol);
            return __ret;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyLessThan(double dValue1, double dValue2, double dTol)
        {
            // Argument order matters: dValue1 is passed first and dValue2 second. Swapping them
            // does not give the same question.
            var __ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.FuzzyLessThan0(
                dValue1,
                dValue2,
                dTol);
            return __ret;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyLessThanEq(double dValue1, double dValue2, double dTol)
        {
            var __ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.FuzzyLessThanEq0(
                dValue1,
                dValue2,
                dTol);
            return __ret;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyGreaterThan(double dValue1, double dValue2, double dTol)
        {
            var __ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.FuzzyGreaterThan0(
                dValue1,
                dValue2,
                dTol);
            return __ret;
        }

        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyGreaterThanEq(double dValue1, double dValue2, double dTol)
        {
            var __ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.FuzzyGreaterThanEq0(
                dValue1,
                dValue2,
                dTol);
            return __ret;
        }

        /// <summary>
        /// True when dValue1 lies within dTol of zero, as decided by the native implementation.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool FuzzyZero(double dValue1, double dTol)
        {
            // Takes only the value and tolerance. It is a separate native call, not FuzzyEqual
            // with a zero second value.
            var __ret = global::Gardenia.AlignmentCLR.__GardeniaAlignmentCLR.__GardeniaAlignmentCLRModuleIncomplete.FuzzyZero0(
                dValue1,
                dTol);
            return __ret;
        }
    }
}
