/*
 * Owns a native WSM.Transf3d holding a 4 by 4 matrix addressed by row and column, read through
 * Module1.vaPtr and written through Module1.zsPtr. The copy constructor and the translation split
 * build new wrappers by default-constructing a native transform and then copying or overwriting
 * individual elements. Each new wrapper owns its own native memory and must be disposed
 * separately. Dispose frees that memory and clears the pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WSMDotNetWrapper
{
    public partial class APITransf3d : IDisposable
    {
        /// <summary>
        /// Owned native pointer; it is null after release, or if allocation returned null.
        /// </summary>
        private unsafe WSM.Transf3d* wsmTransf3d;

        /// <summary>
        /// Builds a default native transform first, then copies all 16 elements of another row by
        /// row, so the two wrappers share no native memory.
        /// </summary>
        public unsafe APITransf3d(APITransf3d another)
        {
            WSM.Transf3d* memory = (WSM.Transf3d*)Module1.@new(136uL);
            bool constructed = false;
            WSM.Transf3d* transf;
            try
            {
                transf = memory != null ? Module1.constructPtr(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 136uL);
                }
            }

            wsmTransf3d = transf;
            for (ulong row = 0uL; row < 4; row++)
            {
                for (ulong column = 0uL; column < 4; column++)
                {
                    double value = Module1.vaPtr(another.wsmTransf3d, row, column);
                    // Keeps another reachable while its raw pointer is being read, since only the
                    // pointer is used in the rest of each iteration.
                    GC.KeepAlive(another);
                    Module1.zsPtr(wsmTransf3d, row, column, value);
                }
            }

            GC.KeepAlive(this);
        }

        public unsafe APITransf3d()
        {
            WSM.Transf3d* memory = (WSM.Transf3d*)Module1.@new(136uL);
            bool constructed = false;
            WSM.Transf3d* transf;
            try
            {
                transf = memory != null ? Module1.constructPtr(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(memory, 136uL);
                }
            }

            wsmTransf3d = transf;
            GC.KeepAlive(this);
        }

        private unsafe void release()
        {
            Module1.delete(wsmTransf3d, 136uL);
            wsmTransf3d = null;
        }

        [SpecialName]
        public unsafe double op_FunctionCall(ulong row, ulong column)
        {
            // Reads one matrix element; the indices are forwarded with no range check on this
            // side.
            double result = Module1.vaPtr(wsmTransf3d, row, column);
            GC.KeepAlive(this);
            return result;
        }

        public APITransf3d multiply(APITransf3d t)
        {
            return op_Multiply(t);
        }

        public unsafe void setValue(ulong row, ulong column, double newValue)
        {
            Module1.zsPtr(wsmTransf3d, row, column, newValue);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Starts from a default-constructed transform and copies only column 3 of rows 0 to 2, so
        /// every other element keeps its default value.
        /// </summary>
        public unsafe APITransf3d getTranslation()
        {
            APITransf3d translation = new APITransf3d();
            double value = Module1.vaPtr(wsmTransf3d, 0uL, 3uL);
            Module1.zsPtr(translation.wsmTransf3d, 0uL, 3uL, value);
            GC.KeepAlive(translation);
            value = Module1.vaPtr(wsmTransf3d, 1uL, 3uL);
            Module1.zsPtr(translation.wsmTransf3d, 1uL, 3uL, value);
            GC.KeepAlive(translation);
            value = Module1.vaPtr(wsmTransf3d, 2uL, 3uL);
            Module1.zsPtr(translation.wsmTransf3d, 2uL, 3uL, value);
            GC.KeepAlive(translation);
            GC.KeepAlive(this);
            return translation;
        }

        public unsafe APITransf3d getNonTranslation()
        {
            // Copies the whole matrix, then zeroes column 3 of rows 0 to 2, which is the column
            // that getTranslation keeps.
            APITransf3d nonTranslation = new APITransf3d(this);
            Module1.zsPtr(nonTranslation.wsmTransf3d, 0uL, 3uL, 0.0);
            GC.KeepAlive(nonTranslation);
            Module1.zsPtr(nonTranslation.wsmTransf3d, 1uL, 3uL, 0.0);
            GC.KeepAlive(nonTranslation);
            Module1.zsPtr(nonTranslation.wsmTransf3d, 2uL, 3uL, 0.0);
            GC.KeepAlive(nonTranslation);
            GC.KeepAlive(this);
            return nonTranslation;
        }

        /// <summary>
        /// Only the disposing path frees the native memory.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                release();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
