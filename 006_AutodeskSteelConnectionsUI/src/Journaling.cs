/*
 * Records steel connection parameter sets into the command's journal data and rebuilds them when a
 * journal is replayed. The constructor picks the mode: an empty journal means recording, and any
 * existing entry means replay. When recording, WriteJournal reads every stored parameter type of a
 * connection, and WriteParamSet flattens each set into keys of the form header#item#index with
 * type-tagged string values. When replaying, FillConnectionParameters splits those keys again,
 * groups them by index and rebuilds one parameter set per group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.SteelConnectionsDB;
using SteelConnectionsInterfaces;

namespace Autodesk.SteelConnectionsUI
{
    public class Journaling
    {
        /// <summary>
        /// Delimits the three key parts; item names that contained it would be cut short by the
        /// replay regex.
        /// </summary>
        const string SEPARATOR = "#";
        private ExternalCommandData m_commandData;
        private bool m_bIsRecording;
        /// <summary>
        /// Same dictionary object as the command's JournalData, so entries added here go straight
        /// into the journal.
        /// </summary>
        private IDictionary<string, string> m_dataMap;
        /// <summary>
        /// Suffix for the next written set; it is never reset, so each set this instance writes,
        /// across connections, gets a distinct index.
        /// </summary>
        private int m_nDataSetIndex;

        public bool IsRecording
        {
            get
            {
                return m_bIsRecording;
            }
            set
            {
                m_bIsRecording = value;
            }
        }

        public Journaling(ExternalCommandData commandData)
        {
            m_commandData = commandData;
            m_bIsRecording = m_commandData.JournalData.Count > 0 ? false : true;
            m_dataMap = m_commandData.JournalData;
            m_nDataSetIndex = 0;
        }

        public void WriteJournal(Document doc, StructuralConnectionHandler connection)
        {
            if(doc == null || connection == null)
                return;

            SteelConnectionParameters parameters = null;
            Array arrType = Enum.GetValues(typeof(SteelConnectionParametersType));
            foreach (SteelConnectionParametersType type in arrType)
            {
                // Types with nothing stored return null and use up no index.
                parameters = SteelConnectionExtensibleStorage.ReadParameters(doc, connection, type);
                if (parameters != null)
                {
                    WriteParamSet(parameters);
                    ++m_nDataSetIndex;
                }
            }
        }

        internal List<SteelConnectionParameters> FillConnectionParameters()
        {
            List<SteelConnectionParameters> list = new List<SteelConnectionParameters>();

            IDictionary<string, string> dataMap = m_commandData.JournalData;
            int nCount = dataMap.Count;
            if (m_bIsRecording || nCount == 0)
                return list;

            // Captures the text between the first two separators: for key "H#Width#3" the match is
            // "Width", the item name.
            Regex regex = new Regex("(?<=\\" + SEPARATOR + ")(.*?)(?=\\" + SEPARATOR + ")");
            List<string> listSchemaNames = SteelConnectionExtensibleStorage.SchemaMap.Values.ToList();
            foreach (string headerName in listSchemaNames)
            {
                try
                {
                    // Keeps keys whose text before the first separator is this header and groups
                    // them by the text after the last one, so "H#Width#3" and "H#Depth#3" form
                    // data set 3. A key with no separator makes Substring throw, and the empty
                    // catch then drops this header's remaining sets.
                    var listGroupByCount = dataMap
                                .Where(x => x.Key.Substring(0, x.Key.IndexOf(SEPARATOR)).Equals(headerName))
                                .GroupBy(x => x.Key.Substring(x.Key.LastIndexOf(SEPARATOR) + 1, x.Key.Length - x.Key.LastIndexOf(SEPARATOR) - 1))
                                .ToList();

                    for (int i = 0; i < listGroupByCount.Count; ++i)
                    {
                        List<KeyValuePair<string, string>> listKeyValuePair = listGroupByCount[i].ToList<KeyValuePair<string, string>>();

                        SteelConnectionParameters newParameters = new SteelConnectionParameters();
                        newParameters.HeaderName = headerName;
                        foreach (KeyValuePair<string, string> pair in listKeyValuePair)
                        {
                            string strItemValue = pair.Value;

                            int nCountA = strItemValue.Length;
                            // The first character is the tag written by WriteParamSet; an unknown
                            // tag leaves val null but still writes the item, and an empty value
                            // throws into the catch.
                            string strType = strItemValue.Substring(0, 1);
                            Object val = null;
                            if (string.Compare(strType, "i") == 0)
                                val = Convert.ToInt32(strItemValue.Substring(1, nCountA-1));
                            else if (string.Compare(strType, "d") == 0)
                                val = Convert.ToDouble(strItemValue.Substring(1, nCountA - 1));
                            else if (string.Compare(strType, "s") == 0)
                                val = strItemValue.Substring(1, nCountA - 1);

                            Match match = regex.Match(pair.Key);
                            if (match != null && match.Success)
                            {
                                newParameters.Filer.WriteItem(val, match.Value);
                            }
                        }
                        list.Add(newParameters);
                    }
                }
                catch (Exception)
                {
                }
            }
            return list;
        }

        private void WriteParamSet(SteelConnectionParameters parameters)
        {
            if (parameters == null)
                return;

            Dictionary<string, Object> dicField = parameters.Filer.GetItems();
            foreach (KeyValuePair<string, Object> pair in dicField)
            {
                // Example: header "H", item "Width", index 0 and int 12 give key "H#Width#0" and
                // value "i12".
                string key = parameters.HeaderName + SEPARATOR + pair.Key + SEPARATOR + m_nDataSetIndex.ToString();
                string val = string.Empty;

                Type type = pair.Value.GetType();
                if (type == typeof(int))
                    val = "i" + pair.Value.ToString();
                else if (type == typeof(double))
                    val = "d" + pair.Value.ToString();
                else if (type == typeof(string))
                    val = "s" + pair.Value.ToString();
                // Add throws if the key already exists; values that are not int, double or string
                // are stored as an empty string.
                m_dataMap.Add(key, val);
            }
        }       
    }
}
