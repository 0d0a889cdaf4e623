/*
 * Holds an Id and a map of names to nullable integers.
 */
using System.Collections.Generic;

namespace RevitModelingHost
{   
    public class SydevoEndItem
    {
        public string Id { get; set; }        
        public Dictionary<string, int?> Properties { get; set; }
    }
}
