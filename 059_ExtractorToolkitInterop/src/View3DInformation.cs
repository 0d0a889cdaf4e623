using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.ExtractorUtility;

namespace ExtractorToolkitInterop
{

    /// <summary>
    /// A class to hold 3D View Specific information exported from Revit as part of the CD Document.
    /// </summary>
    public class View3DInformation : GeometryNodeInformation
    {
        private IList<CameraInformation> m_cameras;
        private IList<double> m_sectionBox;
        private IList<double> m_sectionBoxTransform;
        private bool m_isMasterView;
        private bool m_isSimplified;

        public View3DInformation(string viewName, string viewTitle, string displayStyle, Int64 id, string uniqueId, List<string> phaseNames, List<string> phaseIds, List<string> viewSets) : base(viewName, viewTitle, displayStyle, id, uniqueId, phaseNames, phaseIds, viewSets)
        {
            this.initialize();
        }

        public View3DInformation() : base()
        {
            this.initialize();
        }

        /// <summary>
        /// Enumerable of CameraInformation structs
        /// </summary>
        public IList<CameraInformation> Cameras {
            // Starts as an empty list, not null; cameras are added by callers.
            get { return m_cameras; }
            set { m_cameras = value; }
        }

        /// <summary>
        /// The sectionbox, array of six double values in world coordinates
        /// the array has the following semantics:
        /// [0] - User Min X, [1] - User Min Y, [2] - User Min Z, [3] - User Max X, [4] - User Max Y, [5] - User Max Z,  
        /// </summary>
        public IList<double> SectionBox {
            // Empty until filled; when set it should hold six values, min XYZ then max XYZ.
            get { return m_sectionBox; }
            set { m_sectionBox = value; }
        }


        /// <summary>
        /// The transformation of the sectionbox, array of sixteen double values
        /// in world coordinates as an 4x4 transformation matrix
        /// the array has the following semantics:
        /// [0]-[3] - first line of the transformation matrix
        /// [4]-[7] - second line of the transformation matrix
        /// [8]-[11] - third line of the transformation matrix
        /// [12]-[15] fourth line of the transformation matrix
        /// </summary>
        public IList<double> SectionBoxTransform {
            // Empty until filled; when set it holds sixteen values, four per matrix row.
            get { return m_sectionBoxTransform; }
            set { m_sectionBoxTransform = value; }
        }


        /// <summary>
        /// Returns whether this view is a master view
        /// </summary>
        public bool IsMasterView {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isMasterView; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isMasterView = value; }
        }


        /// <summary>
        /// Returns whether this view is the detail / coarse
        /// Simplified means that it won't be used in the viewer
        /// </summary>
        public bool IsSimplified {
            // One-byte bool marshalling for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isSimplified; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isSimplified = value; }
        }


        private void initialize()
        {
            // All collections start empty and both flags false.
            m_cameras = new List<CameraInformation>();
            m_sectionBox = new List<double>();
            m_sectionBoxTransform = new List<double>();
            m_isMasterView = false;
            m_isSimplified = false;
        }
    }
}
