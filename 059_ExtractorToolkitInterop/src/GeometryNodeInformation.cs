using System;
using System.Collections.Generic;
using Autodesk.ExtractorUtility;


namespace ExtractorToolkitInterop
{
    /// <summary>
    /// A base class to hold view information extracted from Revit
    /// </summary>
    public abstract class GeometryNodeInformation
    {
        private string m_viewName;
        private string m_filePath;
        private string m_typeName;
        private string m_categoryName;
        private Int64 m_id;
        private string m_uniqueId;
        private string m_thumbnailFile;
        private GeometryNodeStatus m_status;
        private ViewType m_viewType;
        private IList<GeometryNodeMessage> m_messages;
        private string m_bubbleNodeId;
        private string m_modelDisplayStyle;
        private string m_viewTitle;
        private long m_exposedTime;
        private List<string> m_phaseNames;
        private List<string> m_phaseIds;
        private List<string> m_viewSets;
        private string m_subFolderName;


        // A constructor for sub-classes
        protected GeometryNodeInformation(string viewName, string viewTitle, string displayStyle, Int64 id, string uniqueId, List<string> phaseNames, List<string> phaseIds, List<string> viewSets)
        {
            this.initialize(viewName, viewTitle, displayStyle, id, uniqueId, phaseNames, phaseIds, viewSets);
        }

        // A default constructor for sub-classes
        protected GeometryNodeInformation()
        {
            // Defaults: empty strings, id -1 as "no id", and null phase and view set lists, which
            // callers must check.
            this.initialize(
                string.Empty,        //  viewName
                string.Empty,        //  viewTitle
                string.Empty,        //  displayStyle
                -1L,                 //  id
                string.Empty,        //  uniqueId
                (List<string>)null,  //  phase names
                (List<string>)null,  //  phase ids
                (List<string>)null   //  view sets
                );
        }

        public string BubbleNodeId {
            get { return m_bubbleNodeId; }
            set { m_bubbleNodeId = value;}
        }


        public string ViewName {
            get { return m_viewName; }
            set { m_viewName = value; }
        }

        /// <summary>
        /// Get: FilePath where the associated geometry files are stored, Set: sets where the associated geometry files are stored
        /// </summary>
        public string FilePath {
            get { return m_filePath; }
            set { m_filePath = value; }
        }

        public Int64 Id {
            get { return m_id; }
            set { m_id = value; }
        }

        public string UniqueId {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }


        /// <summary>
        ///  get/set the name of the category associated with this model view.
        /// </summary>
        public string CategoryName {
            get { return m_categoryName; }
            set { m_categoryName = value; }
        }

        /// <summary>
        ///  get/set the type name of the view.
        /// </summary>
        public string TypeName {
            get { return m_typeName; }
            set { m_typeName = value; }
        }

        public string ThumbnailFile {
            get { return m_thumbnailFile; }
            set { m_thumbnailFile = value; }
        }

        public GeometryNodeStatus Status {
            get { return m_status; }
            set { m_status = value; }
        }

        public IList<GeometryNodeMessage> Messages {
            get { return m_messages; }
            set { m_messages = value; }
        }

        /// <summary>
        /// Get/Set: The ViewType appropriate for this view information
        /// </summary>
        public ViewType ViewType {
            get { return m_viewType; }
            set { m_viewType = value; }
        }

        /// <summary>
        /// This string may be used by the client to display View Information in a "human-readable" form
        /// </summary>
        public string ModelDisplayStyle {
            get { return m_modelDisplayStyle; }
            set { m_modelDisplayStyle = value; }
        }

        /// <summary>
        /// This string may be used by the client to display View Information in a "human-readable" form
        /// </summary>
        public string ViewTitle {
            get { return m_viewTitle; }
            set { m_viewTitle = value; }
        }

        /// <summary>
        /// Return the exposed time of the view in seconds
        /// </summary>
        public long ExposedTime {
            get { return m_exposedTime; }
            set { m_exposedTime = value; }
        }


        public static string GetStatusAsString(GeometryNodeStatus status)
        {
            // Lower-cases the enum name, so GeometryNodeStatus.Initial becomes "initial".
            return status.ToString().ToLower();
        }


        /// <summary>
        /// The property names match the subclass type names, which JSONStringify uses as keys.
        /// </summary>
        public class ViewInformationJSONObject
        {
            private View2DInformation m_view2d;
            private View3DInformation m_view3d;

            public View2DInformation View2DInformation {
                get { return m_view2d; }
                set { m_view2d = value;}
            }

            public View3DInformation View3DInformation {
                get { return m_view3d; }
                set { m_view3d = value; }
            }
        }


        public static GeometryNodeInformation JSONParse(string jsonString)
        {
            ViewInformationJSONObject viewInfoDict = null;

            // Parse errors are swallowed and then turned into InvalidOperationException below.
            try
            {
                viewInfoDict = JsonSerializer.Parse<ViewInformationJSONObject>(jsonString);
            }
            catch (Exception) {}

            if (viewInfoDict == null)
                throw new System.InvalidOperationException();

            // A 2D entry wins over a 3D entry if both are present.
            if (viewInfoDict.View2DInformation != null)
                return viewInfoDict.View2DInformation;

            if (viewInfoDict.View3DInformation != null)
                return viewInfoDict.View3DInformation;

            // Also thrown when the key is neither subclass name, such as AECDMBubbleNodeInfo, so
            // those cannot round-trip.
            throw new System.InvalidOperationException();
        }


        public static string JSONStringify(GeometryNodeInformation gi)
        {
            // A wrapper around the view information is written to the JSON string.
            // The view information is stored under its type name as a string key.
            // This is required for the JSONParse function to determine the appropriate class for deserialization.
            Dictionary<string, GeometryNodeInformation> dict = new Dictionary<string, GeometryNodeInformation>();
            // The key is the short runtime type name, e.g. {"View3DInformation": {...}}.
            dict.Add(gi.GetType().Name, gi);
            return JsonSerializer.Stringify(dict);
        }

        /// <summary>
        /// Deep copy through JSON; it throws InvalidOperationException for types JSONParse does not
        /// know.
        /// </summary>
        public GeometryNodeInformation Clone()
        {
            string serializedObject = JSONStringify(this);
            GeometryNodeInformation newInstance = JSONParse(serializedObject);

            GC.KeepAlive(this);
            return newInstance;
        }


        public List<string> PhaseNames {
            get { return m_phaseNames; }
            set { m_phaseNames = value; }
        }

        public List<string> PhaseIds {
            get { return m_phaseIds; }
            set { m_phaseIds = value; }
        }

        public List<string> ViewSets {
            get { return m_viewSets; }
            set { m_viewSets = value; }
        }

        public string SubFolderName {
            get { return m_subFolderName; }
            set { m_subFolderName = value; }
        }


        private void initialize(string viewName, string viewTitle, string displayStyle, Int64 id, string uniqueId, List<string> phaseNames, List<string> phaseIds, List<string> viewSets)
        {
            m_viewName = viewName;
            m_filePath = string.Empty;
            m_id = id;
            m_uniqueId = uniqueId;
            m_thumbnailFile = "";
            // Messages start as an empty list, while phase and view set lists may stay null.
            m_messages = new List<GeometryNodeMessage>();
            m_status = GeometryNodeStatus.Initial;
            m_bubbleNodeId = string.Empty;
            m_viewTitle = viewTitle;
            m_modelDisplayStyle = displayStyle;
            // -1 means the exposed time is not set.
            m_exposedTime = -1L;
            m_phaseNames = phaseNames;
            m_phaseIds = phaseIds;
            m_viewSets = viewSets;
            m_subFolderName = string.Empty;
        }
    } // class
}// namespace
