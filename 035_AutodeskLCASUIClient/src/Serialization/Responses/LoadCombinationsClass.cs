/*
 * Top-level container for a load combination result: the JSON array under "combination" becomes a
 * list of LoadCombinationJson entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    public class LoadCombinationsClass
    {
        [DataMember, JsonProperty("combination")]
        public List<LoadCombinationJson> Combination { get; set; } 
    }
}
