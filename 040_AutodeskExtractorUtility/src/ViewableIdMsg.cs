namespace Autodesk.ExtractorUtility
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Contains 3D viewable ids and the corresponding revit ids.
    /// </summary>
    public class ViewableIdMsg : Message
    {
        /// <summary>
        /// The parameterless constructor lets Newtonsoft create the message during Parse.
        /// </summary>
        public ViewableIdMsg()
        {
        }

        // Map from view's UniqueId to all the associated element's UniqueIds.
        private Dictionary<string, List<string>> viewUniqueIdElemUniqueIdsMap = new Dictionary<string, List<string>>();

        public Dictionary<string, List<string>> ViewUniqueIdElemUniqueIdsMap
        {
            get
            {
                return this.viewUniqueIdElemUniqueIdsMap;
            }
            set
            {
                // The map is never null. A JSON null for this field makes Parse fail with
                // BadJsonStringException.
                this.viewUniqueIdElemUniqueIdsMap = value ?? throw new ArgumentNullException("value");
            }
        }
    }
}
