/*
 * Defines the cancellation and missing-schema exceptions and the writer that turns FMEElements
 * into text files. ExportWriters keeps one open UTF-8 stream per output file in a dictionary and
 * creates it on first use, so all elements of one type go into a single file. close must be called
 * to flush the files. Each element is written through the schema recorded for its type. The
 * columns are the schema's property names in sorted order, minus those the schema marks as holding
 * only sub-properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Autodesk.Revit.DB;

namespace FMERevitExporter
{
    /// <summary>
    /// Thrown by Dumper when the progress form reports cancellation, and caught there to end the
    /// export without an error.
    /// </summary>
    class ProgressCanceledException : Exception
    {
        public ProgressCanceledException() : base("Export process was canceled.")
        {
        }

        public ProgressCanceledException(string message) : base(message)
        {
        }
    }

    class SchemaNotDefinedException : Exception
    {
        public SchemaNotDefinedException() : base("Schema not defined for FMEElement.")
        {
        }

        public SchemaNotDefinedException(string message): base(message)
        {
        }
    }

    class ExportWriters
    {
        public enum WriterType
        {
            CSVWriter,
            TXTWriter
        };

        /// <summary>
        /// Keyed by full file path. Each key maps to a stream opened in overwrite mode on the first
        /// write to that path.
        /// </summary>
        private Dictionary<string, StreamWriter> writers_;
        private string outputDir_;
        private FMEElementSet schemas_;

        public ExportWriters(string outputDir, FMEElementSet schemas)
        {
            writers_ = new Dictionary<string, StreamWriter>();
            outputDir_ = outputDir;
            schemas_ = schemas;
        }

        public void close()
        {
            // The dictionary is not emptied, so no write may follow close; the streams in it are
            // closed.
            foreach (string filename in writers_.Keys)
            {
                writers_[filename].Close();
            }
        }

        bool containsWriter(string filename)
        {
            bool ok = false;
            if (writers_.ContainsKey(filename)) {
                ok = true;
            }
            return ok;
        }

        private void writeText(string filename, string text)
        {
            if (!containsWriter(filename))
            {
                // Start clean: the first write is an overwrite
                writers_[filename] = new StreamWriter(filename, false, Encoding.UTF8);
            }

            writers_[filename].Write(text);
        }


        private string wrapInQuotes(string text)
        {
            // Standard CSV quoting: a"b becomes "a""b", so commas and quotes inside values do not
            // split the row.
            string textProc = text.Replace("\"", "\"\"");
            return "\"" + textProc + "\"";
        }

        private void writeCSVElement(ref FMEElement element)
        {
            // One CSV per element type, named after FMEElementType, inside the export folder.
            string filename = Path.Combine(outputDir_, element.FMEElementType + ".csv");

            // Assume that the element's subelements all have their respective schemas defined from the first pass
            FMEElement schema = schemas_.getSchemaOfFMEElementType(element.FMEElementType);

            // First, write the header in the CSV
            // Extract element property names of defined schema and sort it to preserve writing order
            List<string> elemSchemaPropNamesSorted = schema.getAllPropertyNames().ToList();
            // Sorting fixes one column order for the header and for every row, because the
            // schema's names come from a dictionary with no guaranteed order.
            elemSchemaPropNamesSorted.Sort();

            // Write schema names to the top row of the CSV
            string writeRow = "";
            // The header is written only when no stream exists yet for this file, which happens
            // once per type.
            if (!this.containsWriter(filename))
            {
                foreach (string propName in elemSchemaPropNamesSorted)
                {
                    // The schema stores this marker for properties that only held nested values.
                    // Those columns are left out of the header and the rows alike.
                    if (schema.getProperty(propName).ToString() != "@###!!!###@")
                    {
                        writeRow += propName + ",";
                    }
                }
                // Drops the trailing comma before the line break. This expects at least one column
                // to survive the marker filter.
                writeRow = writeRow.Remove(writeRow.Length - 1) + "\r\n";
                this.writeText(filename, writeRow);
            }

            // Write properties of our specific FMEElement - Not the schema
            writeRow = "";
            foreach (string propName in elemSchemaPropNamesSorted)
            {
                if (schema.getProperty(propName).ToString() != "@###!!!###@")
                {
                    // An element may lack a property its type's schema has. getProperty then
                    // returns null, and the cell is written as <null>.
                    object o = element.getProperty(propName);
                    string prop = "<null>";
                    if (o != null)
                        prop = o.ToString();
                    writeRow += wrapInQuotes(prop) + ",";
                }
            }
            writeRow = writeRow.Remove(writeRow.Length - 1) + "\r\n";
            this.writeText(filename, writeRow);
        }

        private void writeTXTElement(ref FMEElement element)
        {
            // Text layout: each element becomes a block of "name: value" lines followed by a
            // dashed separator line.
            string filename = Path.Combine(outputDir_, element.FMEElementType + ".txt");

            FMEElement schema = schemas_.getSchemaOfFMEElementType(element.FMEElementType);

            List<string> elemSchemaPropNamesSorted = schema.getAllPropertyNames().ToList();
            elemSchemaPropNamesSorted.Sort();

            foreach (string propName in elemSchemaPropNamesSorted)
            {
                if (schema.getProperty(propName).ToString() != "@###!!!###@")
                {
                    object o = element.getProperty(propName);
                    string prop = "<null>";
                    if (o != null)
                        prop = o.ToString();
                    this.writeText(filename, propName + ": " + prop + "\r\n");
                }
            }
            this.writeText(filename, "-----------------------------------------------\r\n");
        }

        public void writeElement(FMEElement element, WriterType type = WriterType.CSVWriter)
        {
            // Dumper calls this without a type, so only the CSV path runs there.
            if (type == WriterType.CSVWriter)
            {
                this.writeCSVElement(ref element);
            }
            else if (type == WriterType.TXTWriter)
            {
                this.writeTXTElement(ref element);
            }
        }

        public void writeMetaData(string propName, string propValue)
        {
            // A single META-DATA file without an extension. Each call adds one "name: value" line.
            string filename = Path.Combine(outputDir_, "META-DATA");
            string propToWrite = propName + ": " + propValue + "\r\n";
            this.writeText(filename, propToWrite);
        }
    }
}
