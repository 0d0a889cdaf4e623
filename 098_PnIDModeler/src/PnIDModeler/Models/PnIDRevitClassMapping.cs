/*
 * Holds the whole PnID-to-Revit mapping as one XML document: a collection of part type mappings
 * and a collection of translation tables. A static XmlSerializer saves and loads it.
 * GetOutOfTheBoxClassMapping builds a default instance in code. All save methods go through
 * ToXmlStreamWriter and all load methods through FromXmlStreamReader, so a change to the
 * serializer affects every path.
 */
using System;
using System.IO;
using System.Xml.Serialization;


namespace PnIDModeler.Models
{
    [Serializable()]
    public class PnIDRevitClassMapping
    {
        /// <summary>
        /// Created once, when the type is first used. It also handles the nested collections and
        /// items reachable through public properties.
        /// </summary>
        private static XmlSerializer s_serializer = new XmlSerializer( typeof( PnIDRevitClassMapping ) );

        public static PnIDRevitClassMapping GetOutOfTheBoxClassMapping()
        {
            // Each call builds new objects, so a caller can change the result without affecting
            // any other instance.
            PnIDRevitClassMapping retVal = new PnIDRevitClassMapping();

            // Part Type Mapping Collection
            PartTypeMappingCollection partTypeMappings_List = new PartTypeMappingCollection();

            {
                // Each braced block has its own ppc variable. All three mappings get the same two
                // pairs, PnPClassName to ALL_MODEL_FAMILY_NAME and Size to ALL_MODEL_TYPE_NAME,
                // but each in its own PropertyPairCollection instance.
                PartTypeMapping engineeringItemsMapping = new PartTypeMapping();

                engineeringItemsMapping.PnIDClassName = "EngineeringItems";

                PropertyPairCollection ppc = new PropertyPairCollection();
                ppc.Add( new PropertyPair( "PnPClassName", "ALL_MODEL_FAMILY_NAME" ) );
                ppc.Add( new PropertyPair( "Size", "ALL_MODEL_TYPE_NAME" ) );
                engineeringItemsMapping.PropertyMappingPairs = ppc;

                partTypeMappings_List.Add( engineeringItemsMapping );
            }

            {
                PartTypeMapping handValvesMapping = new PartTypeMapping();

                handValvesMapping.PnIDClassName = "HandValves";

                PropertyPairCollection ppc = new PropertyPairCollection();
                ppc.Add( new PropertyPair( "PnPClassName", "ALL_MODEL_FAMILY_NAME" ) );
                ppc.Add( new PropertyPair( "Size", "ALL_MODEL_TYPE_NAME" ) );
                handValvesMapping.PropertyMappingPairs = ppc;

                partTypeMappings_List.Add( handValvesMapping );
            }

            {
                PartTypeMapping pipeLinesMapping = new PartTypeMapping();

                pipeLinesMapping.PnIDClassName = "PipeLines";

                PropertyPairCollection ppc = new PropertyPairCollection();
                ppc.Add( new PropertyPair( "PnPClassName", "ALL_MODEL_FAMILY_NAME" ) );
                ppc.Add( new PropertyPair( "Size", "ALL_MODEL_TYPE_NAME" ) );
                pipeLinesMapping.PropertyMappingPairs = ppc;

                partTypeMappings_List.Add( pipeLinesMapping );
            }

            // Translation Table Collection
            TranslationTableCollection tables_List = new TranslationTableCollection();

            // The single table is keyed by PnPClassName, the same PnIDProperty used in the first
            // pair of each mapping. TranslationTableCollection["PnPClassName"] therefore finds it,
            // ignoring case.
            TranslationTable theTable = new TranslationTable();

            theTable.PnIDProperty = "PnPClassName";
            theTable.TranslationTableEntries = new TranslationTableEntryCollection();
            // Each entry pairs a PnID value with the Revit text it becomes, for example
            // "GateValve" to "Gate Valve". There are seven entries in all, kept in this order.
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "GateValve", "Gate Valve" ) );
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "PlugValve", "Plug Valve" ) );
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "CheckValve", "Check Valve" ) );
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "GlobeValve", "Globe Valve" ) );
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "BallValve", "Ball Valve" ) );
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "ShellTubeHeatExchanger", "Heat Exchanger - Shell and Tube" ) );
            theTable.TranslationTableEntries.Add( new TranslationTableEntry( "HorizontalCentrifugalPump", "Inline Pump - Circulator" ) );

            tables_List.Add( theTable );

            retVal.PartTypeMappingCollection = partTypeMappings_List;
            retVal.TranslationTableCollection = tables_List;
            return retVal;
        }

        /// <summary>
        /// A null collection is left out of the XML and comes back null on load.
        /// </summary>
        private PartTypeMappingCollection _PartTypeMappingCollection;
        public PartTypeMappingCollection PartTypeMappingCollection
        {
            get
            {
                return _PartTypeMappingCollection;
            }
            set
            {
                _PartTypeMappingCollection = value;
            }
        }

        private TranslationTableCollection _TranslationTableCollection;

        public TranslationTableCollection TranslationTableCollection
        {
            get
            {
                return _TranslationTableCollection;
            }
            set
            {
                _TranslationTableCollection = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It leaves both collections
        /// null.
        /// </summary>
        public PnIDRevitClassMapping()
        {
             
        }

        public void ToXmlFile(String filename)
        {
            try
            {
                //create the file's directories if they do not now exist.
                if (!String.IsNullOrEmpty(Path.GetDirectoryName(filename)) && !Directory.Exists(Path.GetDirectoryName(filename)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filename));
                }
                // Overwrites any existing file. The parent folder was created above when the path
                // names one.
                StreamWriter writer = new StreamWriter(filename);
                this.ToXmlStreamWriter(writer);
                writer.Close();
            }
            catch (System.SystemException)
            {
                throw;
            }
        }

        public void ToXmlStream(Stream stream)
        {
            // The writer is not closed, so the stream stays open for the caller.
            StreamWriter writer = new StreamWriter(stream);
            this.ToXmlStreamWriter(writer);
        }
        public void ToXmlStreamWriter(StreamWriter writer)
        {
            s_serializer.Serialize(writer, this);
        }

        public static PnIDRevitClassMapping FromXmlFile(String filename)
        {
            // Opened outside the try, so a missing file throws from here.
            StreamReader reader = new StreamReader(filename);
            
            PnIDRevitClassMapping retVal = null;

            try
            {
                retVal = FromXmlStreamReader(reader);
            }
            catch(Exception)
            {   
                // Closed before the exception is rethrown, so the file handle is released.
                reader.Close();
                throw;
            }

            reader.Close(); 
            return retVal;          
        }
        public static PnIDRevitClassMapping FromXmlStream(Stream stream)
        {
            // The reader takes over the stream. Closing it below closes the caller's stream too,
            // whether loading succeeds or fails.
            StreamReader reader = new StreamReader(stream);
            PnIDRevitClassMapping retVal = null;

            try
            {
                retVal = FromXmlStreamReader(reader);
            }
            catch (Exception)
            {
                reader.Close();
                throw;
            }

            reader.Close();
            return retVal;
        }
        public static PnIDRevitClassMapping FromXmlStreamReader(StreamReader reader)
        {
            // Throws InvalidOperationException when the XML does not match this type's shape.
            // Members absent from the document keep their defaults, such as null collections.
            PnIDRevitClassMapping retVal = (PnIDRevitClassMapping)s_serializer.Deserialize(reader);                    
            return retVal;
        }
 
    }
}
