/*
 * Wraps a 24-byte native TessellationOptions object. The three value and copy constructors
 * allocate that memory with Module1.@new, construct it in place with Module1.cmu and own the
 * result, while the pointer constructor and __CreateInstance only wrap an existing pointer.
 * Getters read each setting through a Module1 call, and Dispose frees the memory only when this
 * wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

using Gardenia.Alignment;

namespace Gardenia.AlignmentCLR
{
    public unsafe class TessellationOptions : ICppInstance, IDisposable
    {
        private Gardenia.Alignment.TessellationOptions* __instance;

        /// <summary>
        /// Set to true only by the allocating constructors; Dispose checks it to decide whether to
        /// free the native memory.
        /// </summary>
        protected bool __ownsNativeInstance;

        public unsafe Gardenia.Alignment.TessellationOptions* NativePtr
        {
            get => __instance;
            set => __instance = value;
        }

        /// <summary>
        /// The setter only swaps the pointer; the ownership flag keeps its earlier value.
        /// </summary>
        public virtual nint __Instance
        {
            get
            {
                var tmp = new IntPtr(__instance);
                // Keeps the wrapper reachable until the pointer has been read, so no finalization
                // can run in between.
                GC.KeepAlive(this);
                return tmp;
            }

            set
            {
                __instance = (Gardenia.Alignment.TessellationOptions*)value.ToPointer();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The returned wrapper does not own the pointer, so disposing it leaves the native object
        /// alive.
        /// </summary>
        public static unsafe TessellationOptions __CreateInstance(nint native)
        {
            return new TessellationOptions((Gardenia.Alignment.TessellationOptions*)native.ToPointer());
        }

        public unsafe TessellationOptions(TessellationOptions other)
        {
            // Ownership is set before the null check, but nothing is allocated yet if the
            // ArgumentNullException is thrown.
            __ownsNativeInstance = true;
            if (object.ReferenceEquals(other, null))
            {
                throw new ArgumentNullException("other", "Cannot be null because it is a C++ reference (&).");
            }

            Gardenia.Alignment.TessellationOptions* __native_other = other.__instance;
            // The same 24-byte size is passed to Module1.delete, so both sizes must stay equal.
            var __memory = (Gardenia.Alignment.TessellationOptions*)Module1.@new(24ul);
            Gardenia.Alignment.TessellationOptions* __created = null;
            bool __constructed = false;
            try
            {
                // If allocation returned null, cmu is skipped and __created stays null, so
                // __instance ends up null.
                if (__memory != null)
                {
                    __created = Module1.cmu(__memory, __native_other);
                }

                __constructed = true;
            }
            finally
            {
                // __constructed stays false only when cmu threw, so the raw memory is freed before
                // the exception leaves the constructor.
                if (!__constructed)
                {
                    Module1.delete((void*)__memory, 24ul);
                }
            }

            __instance = __created;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the options from a distance increment and a minimum distance, using the same
        /// allocate, construct and clean-up steps.
        /// </summary>
        public unsafe TessellationOptions(double distanceIncrement, double minDistance)
        {
            __ownsNativeInstance = true;
            var __memory = (Gardenia.Alignment.TessellationOptions*)Module1.@new(24ul);
            Gardenia.Alignment.TessellationOptions* __created = null;
            bool __constructed = false;
            try
            {
                if (__memory != null)
                {
                    __created = Module1.cmu(__memory, distanceIncrement, minDistance);
                }

                __constructed = true;
            }
            finally
            {
                if (!__constructed)
                {
                    Module1.delete((void*)__memory, 24ul);
                }
            }

            __instance = __created;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the options from a segment count for non-line shapes and a minimum distance, with
        /// the same allocation pattern.
        /// </summary>
        public unsafe TessellationOptions(uint segmentsOnNonLines, double minDistance)
        {
            __ownsNativeInstance = true;
            var __memory = (Gardenia.Alignment.TessellationOptions*)Module1.@new(24ul);
            Gardenia.Alignment.TessellationOptions* __created = null;
            bool __constructed = false;
            try
            {
                if (__memory != null)
                {
                    __created = Module1.cmu(__memory, segmentsOnNonLines, minDistance);
                }

                __constructed = true;
            }
            finally
            {
                if (!__constructed)
                {
                    Module1.delete((void*)__memory, 24ul);
                }
            }

            __instance = __created;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Wraps an existing native pointer without taking ownership, so Dispose will not free it.
        /// </summary>
        public unsafe TessellationOptions(Gardenia.Alignment.TessellationOptions* native)
        {
            __ownsNativeInstance = false;
            __instance = native;
        }

        /// <summary>
        /// Frees the owned memory with the allocation size and nulls the pointer, so later getters
        /// pass null to Module1.
        /// </summary>
        private unsafe void returnInstance()
        {
            Module1.delete((void*)__instance, 24ul);
            __instance = null;
            GC.KeepAlive(this);
        }

        /// <summary>Get number of segments per non-line shapes.</summary>
        /// <returns>Number of segments per non-line shapes</returns>
        public unsafe uint SegmentsOnNonLines
        {
            get
            {
                uint __ret = Module1.cqr(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Get min distance, stop tessellating besides constant control segments when the distance is shorter than this distance.</summary>
        /// <returns>Min distance, stop tessellating besides constant control segments when the distance is shorter than this distance</returns>
        public unsafe double MinDistance
        {
            get
            {
                double __ret = Module1.cqq(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        /// <summary>Get distance increment.</summary>
        /// <returns>Distance increment</returns>
        public unsafe double DistanceIncrement
        {
            get
            {
                double __ret = Module1.cqp(__instance);
                GC.KeepAlive(this);
                return __ret;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only owned instances are freed here; a wrapper around a borrowed pointer leaves it
            // for its creator.
            if (disposing && __ownsNativeInstance)
            {
                returnInstance();
            }
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            // Frees the owned memory first, then suppresses finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
