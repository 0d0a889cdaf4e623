using System.Collections.Generic;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message submit job
    /// </summary>
    public class SubmitJobMsg : Message
    {
        /// <summary>
        /// Initializes a new instance of the SubmitJobMsg class.
        /// </summary>
        public SubmitJobMsg()
        {
            // Created here so a submitted job that has no Parameters key in its JSON still has an
            // empty dictionary, not null.
            Parameters = new Dictionary<string, object>();
            // Same for Inputs: a job JSON without Inputs gives an empty list, so callers can
            // iterate without a null check.
            Inputs = new List<InputFile>();
        }

        /// <summary>
        /// Gets or sets the collection of parameters for the convertor
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }

        /// <summary>
        /// Gets or sets the collection of input files
        /// </summary>
        public List<InputFile> Inputs { get; set; }

        /// <summary>
        /// Gets or sets output path for the package, in CMP environment, local temp folder, should be difference node
        /// </summary>
        public string Output { get; set; }

        /// <summary>
        /// Gets or sets output root folder for DM and LMV output.
        /// </summary>
        public string OutputRoot { get; set; }

        /// <summary>
        /// Without consideration of containers, we need another input to design the index database path
        /// </summary>
        public string IndexJsonFile { get; set; }

        /// <summary>
        /// Gets or sets full path for the RevitCoreEngine. 
        /// It's discarded. If it's not set, the value will be got from environment variable.
        /// </summary>
        public string RCEPath { get; set; }

        /// <summary>
        /// Gets or sets full path for the log folder
        /// </summary>
        public string LogPath { get; set; }
    }
}
