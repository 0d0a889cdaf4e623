/*
 * Extends the shared geometry node information with 2D-only values: orientation, placement, level,
 * bounding box, unit and a relative path to a view information JSON file. Both constructors run
 * the base initialization first and then reset these extra fields, so a new instance is landscape
 * with level number 0 and every other 2D field null. JSONParse in the base class returns this type
 * when the wrapped JSON carries a View2DInformation key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.ExtractorUtility;

namespace ExtractorToolkitInterop
{

    /// <summary>
    /// A class to hold 2D View Specific information exported from Revit as part of the CD Document.
    /// </summary>
    public class View2DInformation : GeometryNodeInformation
    {
        private bool m_isLandscape;
        private double[] m_placement;
        private string m_levelName;
        private int m_levelNumber;
        private double[] m_bbox;
        private string m_unit;
        private string m_viewInfoJsonFileFileRelativePath;

        public View2DInformation(string viewName, string viewTitle, string displayStyle, Int64 id, string uniqueId, List<string> phaseNames, List<string> phaseIds, List<string> viewSets) : base(viewName, viewTitle, displayStyle, id, uniqueId, phaseNames, phaseIds, viewSets)
        {
            this.initialize();
        }

        public View2DInformation() : base()
        {
            this.initialize();
        }

        /// <summary>
        /// Is the view landscape
        /// </summary>
        public bool IsLandscape {
            // The getter and setter marshal the flag as a single byte for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isLandscape; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isLandscape = value; }
        }


        /// <summary>
        /// Five parameters representing the view camera location look direction and destination.
        /// </summary>
        public double[] Placement {
            // No length is checked here; the array is stored and returned as given, and is null
            // until set.
            get { return m_placement; }
            set { m_placement = value; }
        }


        /// <summary>
        /// Level Name
        /// </summary>
        public string LevelName {
            get { return m_levelName; }
            set { m_levelName = value; }
        }


        /// <summary>
        /// Level Number 
        /// </summary>
        public int LevelNumber {
            get { return m_levelNumber; }
            set { m_levelNumber = value; }
        }

        public double[] BBox {
            get { return m_bbox; }
            set { m_bbox = value; }
        }

        public string Unit {
            get { return m_unit; }
            set { m_unit = value; }
        }

        public string ViewInfoJsonFileRelativePath {
            get { return m_viewInfoJsonFileFileRelativePath; }
            set { m_viewInfoJsonFileFileRelativePath = value; }
        }

        /// <summary>
        /// Runs after the base constructor has set the shared fields; m_isLandscape defaults to
        /// true, unlike the other 2D fields, which start as null or zero.
        /// </summary>
        private void initialize()
        {
            m_isLandscape = true;
            m_placement = null;
            m_levelName = null;
            m_levelNumber = 0;
            m_bbox = null;
            m_unit = null;
            m_viewInfoJsonFileFileRelativePath = null;
        }
    } // class
}
