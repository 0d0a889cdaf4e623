/*
 * Wraps a borrowed native ChangeInfo3d pointer so managed code can query it. The wrapper is built
 * from an existing pointer and never allocates one. Its two properties pass the pointer to native
 * calls and then keep the wrapper alive, and Dispose routes cleanup through cxm.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardenia.AlignmentCLR.ChangeInfo
{
    public unsafe partial class ChangeInfo3d : ICppInstance, IDisposable
    {
        /// <summary>
        /// Every property passes this pointer straight to native code, so it must stay valid while
        /// the wrapper is used.
        /// </summary>
        private Gardenia.Alignment.ChangeInfo.ChangeInfo3d* __instance;

        protected bool __ownsNativeInstance;

        public unsafe Gardenia.Alignment.ChangeInfo.ChangeInfo3d* NativePtr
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
                __instance = (Gardenia.Alignment.ChangeInfo.ChangeInfo3d*)value.ToPointer();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Casts the IntPtr and borrows it through the pointer constructor, so ownership stays with
        /// the caller and IntPtr.Zero gives a wrapper over null.
        /// </summary>
        public static unsafe ChangeInfo3d __CreateInstance(nint native)
        {
            return new ChangeInfo3d((Gardenia.Alignment.ChangeInfo.ChangeInfo3d*)native.ToPointer());
        }

        public unsafe ChangeInfo3d(Gardenia.Alignment.ChangeInfo.ChangeInfo3d* native)
        {
            __ownsNativeInstance = false;
            __instance = native;
        }

        /// <summary>Check if empty.</summary>
        /// <returns>True if all ChangeInfo parameters are empty</returns>
        public unsafe bool Empty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The result comes directly from the native check. Managed code adds no logic of
                // its own.
                bool __ret = Module1.boc(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Check if contains HCurve changes.</summary>
        /// <returns>True if a HCurve element is updated. Does not look at point information</returns>
        public unsafe bool HasHCurveChangeInfo
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The native result is inverted, so HasHCurveChangeInfo is true when bnz returns
                // false.
                bool __ret = !Module1.bnz((Gardenia.Alignment.ChangeInfo.gk*)__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>
        /// cxm runs only for an explicit Dispose. With disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                cxm();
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
