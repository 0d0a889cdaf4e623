using System.Collections.Generic;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Defines properties for an input file
    /// </summary>
    public class InputFile
    {
        /// <summary>
        /// Starts empty, so JSON without a Parameters key still leaves a usable dictionary.
        /// </summary>
        public InputFile()
        {
            Parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets or sets the url to receive
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a custom collection of strongly or weakly typed parameters if available. 
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }
    }
}
