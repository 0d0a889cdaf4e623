using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Gardenia.Alignment;

namespace Gardenia.AlignmentCLR
{
    /// <summary>A 2D vector of double.</summary>
    public class Vec2d
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>A 3D vector of double.</summary>
    public class Vec3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>The alignment consists of an HAlignment and VAlignment.</summary>
    public unsafe partial class Alignment3d : ICppInstance, IDisposable
    {
        /// <summary>
        /// This wrapper does not own a pointer that was passed in through the pointer constructor.
        /// </summary>
        private Gardenia.Alignment.Alignment3d* __instance;

        protected bool __ownsNativeInstance;

        protected string __guid;

        protected string __name;

        protected string __description;

        protected string __coordsys;

        public unsafe Gardenia.Alignment.Alignment3d* NativePtr
        {
            get => __instance;
            set => __instance = value;
        }

        public virtual nint __Instance
        {
            get
            {
                var tmp = new IntPtr(__instance);
                GC.KeepAlive(this);
                return tmp;
            }

            set
            {
                __instance = (Gardenia.Alignment.Alignment3d*)value.ToPointer();
                GC.KeepAlive(this);
            }
        }

        public static unsafe Alignment3d __CreateInstance(nint native)
        {
            // Does not take ownership: the caller keeps the native object alive for as long as the
            // wrapper is used.
            return new Alignment3d((Gardenia.Alignment.Alignment3d*)native.ToPointer());
        }

        public unsafe Alignment3d(Gardenia.Alignment.Alignment3d* native)
        {
            __ownsNativeInstance = false;
            __instance = native;
        }

        /// <summary>Get HAlignment.</summary>
        /// <returns>The HAlignment of the alignment object.</returns>
        public unsafe HAlignment Horizontal
        {
            get
            {
                // Each read builds a new, non-owning HAlignment over the native pointer. A null
                // native result gives null, never an empty wrapper.
                var __ret = Module1.cnd(__instance);
                GC.KeepAlive(this);
                return __ret == null ? null : new HAlignment(__ret);
            }
        }

        /// <summary>Get VAlignment.</summary>
        /// <returns>The VAlignment of the alignment object.</returns>
        public unsafe VAlignment Vertical
        {
            get
            {
                // Same as Horizontal: a new non-owning wrapper on every read, or null.
                var __ret = Module1.cnc(__instance);
                GC.KeepAlive(this);
                return __ret == null ? null : new VAlignment(__ret);
            }
        }

        /// <summary>Check if there exists a vertical alignment for every horizontal alignment element.</summary>
        /// <returns>True if each horizontal alignment element has a corresponding vertical alignment element</returns>
        public unsafe bool HasCompleteVertical
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cnb(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Check if alignment is empty.</summary>
        /// <returns>True if both horizontal and vertical alignments are empty</returns>
        public unsafe bool Empty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool __ret = Module1.cna(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Get the length of the horizontal alignment.</summary>
        /// <returns>Length of the horizontal alignment</returns>
        public unsafe double Length
        {
            get
            {
                double __ret = Module1.cmz(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Handle to the alignment.</summary>
        /// <returns>The guid string value stored in the metadata</returns>
        public string GUID
        {
            get => __guid;

            set
            {
                if (object.ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("guid", "Cannot be null because it is a C++ reference (&).");
                }

                __guid = value;
            }
        }

        /// <summary>Alignment name.</summary>
        public string Name
        {
            get => __name;

            set
            {
                if (object.ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("name", "Cannot be null because it is a C++ reference (&).");
                }

                __name = value;
            }
        }

        /// <summary>Alignment description.</summary>
        public string Description
        {
            get => __description;

            set
            {
                if (object.ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("description", "Cannot be null because it is a C++ reference (&).");
                }

                __description = value;
            }
        }

        /// <summary>Reference to alignment coord sys.</summary>
        public string CoordSys
        {
            get => __coordsys;

            set
            {
                if (object.ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("coordsys", "Cannot be null because it is a C++ reference (&).");
                }

                __coordsys = value;
            }
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool op_Equality(Alignment3d __op, Alignment3d other)
        {
            bool __opIsNull = ReferenceEquals(__op, null);
            bool __otherIsNull = ReferenceEquals(other, null);
            if (__opIsNull || __otherIsNull)
            {
                return __opIsNull && __otherIsNull;
            }

            return Module1.cng(__op.__instance, other.__instance);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // An obj of another type throws InvalidCastException from the cast; null is treated as
            // a null operand and gives false.
            return op_Equality(this, (Alignment3d)obj);
        }

        /// <summary>Check if the operation succedded.</summary>
        /// <param name="sc">Check if the operation succedded</param>
        /// <returns>True if the operation succedded</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool succeeded(StatusCode sc)
        {
            // Codes below 100 count as success, including 0 and any negative code.
            return ((int)sc) < 100;
        }

        /// <summary>Check if the operation succedded with a warning.</summary>
        /// <param name="sc">Check if the operation succedded</param>
        /// <returns>True if the operation succedded with a warning</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool warning(StatusCode sc)
        {
            // The unsigned wrap maps the range 1..99 to 0..98. So 99 gives 98 (true), 0 gives
            // uint.MaxValue (false), and any negative code also wraps high (false).
            return ((uint)((int)sc - 1)) <= 98u;
        }

        /// <summary>This method allows user to add new horizontal and vertical alignment elements to a preexisting alignment. The property guid will be set as a new guid</summary>
        /// <param name="hAlignment">Contains new horizontal alignment elements</param>
        /// <param name="vAlignment">Contains new vertical alignment elements</param>
        public unsafe void SetGeometry(HAlignment hAlignment, VAlignment vAlignment)
        {
            // Arguments are checked in order, so the first null one is named in the exception. No
            // native call is made until both have passed.
            if (object.ReferenceEquals(hAlignment, null))
            {
                throw new ArgumentNullException("hAlignment", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.HAlignment* __native_hAlignment = hAlignment.NativePtr;

            if (object.ReferenceEquals(vAlignment, null))
            {
                throw new ArgumentNullException("vAlignment", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.VAlignment* __native_vAlignment = vAlignment.NativePtr;
            Module1.cnf(__instance, __native_hAlignment, __native_vAlignment);
            GC.KeepAlive(this);
        }

        /// <summary>This method finds the index of the element at the specific 3d distance by locating the first element with accumulated length larger than the passed accumulated length. Uses Binary search to locate element. If multiple element with the same value exist, the smallest index is used. If distance is larger than then length of the alignemnt the last index is used.</summary>
        /// <param name="distance">Point we want to find</param>
        /// <returns>Station at the alignment.</returns>
        public unsafe double GetStationAtDistance(double distance)
        {
            // The distance goes to native code as-is; managed code does no range check.
            double __ret = Module1.cmw(__instance, distance);
            GC.KeepAlive(this);
            return __ret;
        }

        /// <summary>This method reverses the alignment element coordinates and the element order.</summary>
        public unsafe void Reverse()
        {
            Module1.cne(__instance);
            GC.KeepAlive(this);
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void Action_IntPtr_IntPtr(IntPtr __instance, HAlignment arg1);

        /// <summary>
        /// Releases through cso only when called from Dispose(); no finalizer is declared here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                cso();
            }
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
