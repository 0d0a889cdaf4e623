using System;

namespace WSMDotNetWrapper
{
    public class APIWSMConstants
    {
        public APIWSMConstants()
        {
        }

        /// <summary>
        /// Distance tolerance for point coincidence; the *2 constants are the squares, for
        /// comparing against squared lengths without a square root.
        /// </summary>
        public static double APIWSM_DISTANCE_TOL = 0.000001;
        /// <summary>
        /// Square of APIWSM_DISTANCE_TOL (1e-6 squared = 1e-12), for use with lengthSqrd and
        /// distSqrd.
        /// </summary>
        public static double APIWSM_DISTANCE_TOL2 = 1e-12;
        public static double APIWSM_ANGLE_TOL = 0.0000000001;
        /// <summary>
        /// Square of APIWSM_ANGLE_TOL (1e-10 squared = 1e-20), suited to the epsNorSqrd arguments
        /// of the parallel tests.
        /// </summary>
        public static double APIWSM_ANGLE_TOL2 = 1e-20;
        /// <summary>
        /// Lengths at or below this are treated as zero by normalize and getNormalized.
        /// </summary>
        public static double APIWSM_MACHINE_TOL = 0.000000000001; /* Below this not even machine tolerance*/
        /// <summary>
        /// Square of APIWSM_MACHINE_TOL (1e-12 squared = 1e-24); the unit vector set and the vector
        /// angle use this literal value.
        /// </summary>
        public static double APIWSM_MACHINE_TOL2 = 1e-24;
        /// <summary>
        /// Stands for an unbounded distance; it is far beyond any real model size.
        /// </summary>
        public static double APIWSM_DISTANCE_BIG = 1E+30;

        /// <summary>
        /// Pi, two pi and half pi, written to more digits than a double holds, so each rounds to
        /// the nearest double.
        /// </summary>
        public static double APIWSM_PI = 3.14159265358979323846;
        public static double APIWSM_2PI = 6.28318530717958647692;
        public static double APIWSM_PI_2 = 1.57079632679489661923;

        /// <summary>
        /// The cos of approximately 30 dg, the angle under  which 
        ///  //two faces are considered as beeing smooth
        /// The angle is only half the smooth angle because the angle between isophotes is measured 
        /// in the face which corresponds to
        ///  considering that we measure the angle between the edge tangent .
        /// </summary>
        public static double APIWSM_SMOOTH_COSINE_ANGLE = 0.8660254037844386;
        /// <summary>
        /// The cos of approximately 0.5 dg for a tight smooth angle 
        /// </summary>
        public static double APIWSM_TIGHT_SMOOTH_COSINE_ANGLE = 0.999961923064171322;

        /// <summary>
        /// File version numbers are compared as unsigned 64-bit integers.
        /// </summary>
        public static UInt64 APIAXM_VERSION_WITH_FORWARD_COMPATIBILITY = 20;

        public static UInt64 APIAXM_VERSION_WSM_LAYER_DISPLAY = 23;
        public static UInt64 APIAXM_MAJOR_FILE_VERSION = 33;
        public static UInt64 APIAXM_FORWARD_COMPATIBILITY_VERSION = 0;
        /// <summary>
        /// UInt64.MaxValue serves as a sentinel for an invalid size, so no real size or index can
        /// collide with it.
        /// </summary>
        public static UInt64 APIINVALID_SIZE = UInt64.MaxValue;
        /// <summary>
        /// Ids share the size sentinel, so an invalid id and an invalid size have the same value.
        /// </summary>
        public static UInt64 APIINVALID_ID = APIINVALID_SIZE;

        /// <summary>
        /// The values are single bits, so they can be combined with bitwise OR; unset is zero and
        /// so matches no flag.
        /// </summary>
        public enum APIConvexity
        {
            nConvexityUnset = 0, // < Unset in cases where it doesn't apply
            nConvexitySmooth = 0x01,
            nConvexityConcave = 0x02,
            nConvexityConvex = 0x04,
            nConvexityMixed = 0x08 // < Set in cases when convexity isn't constant, eg. on non-developable surfaces.
         };

        public enum APIFileType
        {
            nFileTypeBinaryWSM = 0, // < Native 3dk ASM format, XDA or XDZ files.
            nFileTypeSAT = 0x01, // < Standard ACIS asm file, SAT file
            nFileTypeSTL = 0x02, // < STL format
            nFileTypeOBJ = 0x03 // < OBJ tesselated format
         }

        /// <summary>
        /// Options are bit flags and can be combined; zero means no options.
        /// </summary>
        public enum APILoadingOptions
        {
            nLoadingOptionsNoOptions = 0,
            nLoadingOptionsMerge = 0x01, // < On SAT files, merge imported file in a single body.
            nLoadingOptionsPlaceOnGround = 0x02, // < If 'IDS_CS_ADJUST_POSITION_AFTER_TESSELLATION' config set value is on, schedule this model to be adjusted on the ground when all other models have been loaded. This only applies to files containing tessellated geometry. [see ML02696587]
            nLoadingOptionsRemoveDuplicate = 0x04, // < Remove duplicate objects. [May 2023] Only works when nLoadingOptionsMerge is also specified. Does not work with reconstructed imports, eg. when nLoadingOptionNormalsAngleThreshold is also specified.
            nLoadingOptionsSmoothingByAngle = 0x08 // < Smoothing by angle. [Sep 2023] Only works with sat, step, parasolid imports. When loading files, normal (valid) edges with angle between faces above a threshold will be marked smooth. This threshold value is automatically determined. [SUP-294794]
         }

        /// <summary>
        /// Negative values are for backward steps (undo, history reset), positive ones for forward
        /// and collaboration steps, and zero for a closed delta.
        /// </summary>
        public enum APIModelChangeCallbackValue
        {
            nModelChangeResetHistory = -3,
            nModelChangeUndo = -1,
            nModelChangeDeltaClosed = 0,
            nModelChangeRedo = 1,
            nModelChangeFromCollaboration = 2,
            nModelChangeCollabMultiDelta = 3
        }

        /// <summary>
        /// The values are contiguous from 0; nNumObjectTypes is the count and is not an object
        /// type, so add new types before it and raise it by one.
        /// </summary>
        public enum APIObjectType
        {
            nUnSpecifiedType = 0,

            nBodyType = 1,
            nLumpType = 2,
            nShellType = 3,
            nFaceType = 4,
            nLoopType = 5,
            nCoedgeType = 6,
            nEdgeType = 7,
            nVertexType = 8,
            nMaterialAttributeType = 9,
            nMaterialType = 10,
            nCircleAttributeType = 11,
            nObjectPropertiesAttributeType = 12,
            nTextureType = 13,
            nLevelAttributeType = 14,
            nLevelType = 15,
            nSketchPropertiesType = 16,
            nSplineCurveAttributeType = 17,
            nCylinderSurfaceAttributeType = 18,
            nSphereSurfaceAttributeType = 19,
            nExtrudeSurfaceAttributeType = 20,
            nImageType = 21,
            nSatelliteDataAttributeType = 22,
            nGroupType = 23,
            nInstanceType = 24,
            nLayerAttributeType = 25,
            nLayerType = 26,
            nRevitFamilyInformationType = 27,
            nFaceUVDataAttributeType = 28,
            nEdgeStyleAttributeType = 29,
            nBlendAttributeType = 30,
            nStringAttributeType = 31,
            nMeshType = 32,
            nLineMeshType = 33,
            nPointMeshType = 34,
            nNumObjectTypes = 35
        }
    }
}
