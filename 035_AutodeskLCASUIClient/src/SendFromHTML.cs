/*
 * Json.NET data classes for JSON exchanged with the HTML and JavaScript page. The JsonProperty
 * attributes map camelCase JSON names onto the C# properties. JSInputData groups the data list, a
 * JSSchemas set and the commands. JsDataHtmlModelElement pairs a typeId with arbitrary data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.LCASUIClient
{
    public class JSExternalModelElementData
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }

    public class JSInputData
    {
        [JsonProperty(PropertyName = "data")]
        public List<Object> Data { get; set; }

        [JsonProperty(PropertyName = "schemas")]
        public JSSchemas Schemas { get; set; }

        [JsonProperty(PropertyName = "commands")]
        public Object[] Commands { get; set; }
    }

    public class JSSchemas
    {
        [JsonProperty(PropertyName = "designCode")]
        public Object[] DesignCode { get; set; }
        [JsonProperty(PropertyName = "software")]
        public Object Software { get; set; }
        [JsonProperty(PropertyName = "userInterface")]
        public Object UserInterface { get; set; }
    }

    /// <summary>
    /// With no JsonProperty attribute, the property is read and written under its C# name
    /// "LoadCaseObject".
    /// </summary>
    public class JSLoadCaseObject 
    {
        public JSLoadCaseData LoadCaseObject { get; set; }
    }

    public class JsDataHtmlModelElement
    {
        [JsonProperty(PropertyName = "typeId")]
        public string TypeId { get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }
    }
}
