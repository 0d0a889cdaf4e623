/*
 * Reuses every member of the Routine response type as a request body and adds none of its own.
 */
using Newtonsoft.Json;
using Autodesk.LCASUIClient.Serialization.Responses;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Requests
{
    [DataContract]
    public class RoutineRequest : Routine
    {
        public RoutineRequest()
        {

        }
    }
}
