/*
 * Describes one Dynamo graph run: which node gets the selected elements, which elements those are,
 * and extra parameter values. Subclasses decide where the graph comes from. GetInputNodeValue
 * turns the element ids into the string value the input node receives. The resource-based subclass
 * reads the graph text from a manifest resource embedded in this assembly.
 */
using System;
using System.Linq;
using System.Reflection;
using DynamoPlayer;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.IO;

namespace Autodesk.AnalyticalAutomationTools
{
    abstract class DynamoScriptInput
    {
        /// <summary>
        /// ids must not be null, because Any throws on a null source; ParamValues is replaced by
        /// the argument, so omitting it leaves the field null rather than the empty dictionary from
        /// its initializer.
        /// </summary>
        public DynamoScriptInput(Guid inputNodeId, ICollection<ElementId> ids, Dictionary<DynamoNodeType, object> paramValues = null)
        {
            InputNodeId = inputNodeId;
            if (ids.Any())
                Ids.AddRange(ids);
            ParamValues = paramValues;
        }
        public Guid InputNodeId { get; } = Guid.Empty;
        public List<ElementId> Ids { get; } = new List<ElementId>();
        public int NumberOfSteps { get; set; } = 0;
        public Dictionary<DynamoNodeType, object> ParamValues = new Dictionary<DynamoNodeType, object>();

        public abstract void LoadScript(Document doc);
        public abstract GraphTarget GetGraphTarget();

        public NodeValue GetInputNodeValue(Document doc)
        {
            // No node id or no ids yields null instead of a node value.
            if (InputNodeId == Guid.Empty || Ids == null || !Ids.Any())
                return null;

            var uids = Ids.Select(elemId => doc.GetElement(elemId).UniqueId).ToList();

            var inputNodeValue = new NodeValue();
            // Example: two elements with UniqueIds "a" and "b" give the value "a,b".
            inputNodeValue.Value = string.Join(",", uids.Select(id => id));
            inputNodeValue.NodeId = InputNodeId;
            return inputNodeValue;
        }
    }
    class ResourceDynamoScriptInput : DynamoScriptInput
    {
        public ResourceDynamoScriptInput(string name, ICollection<ElementId> ids, Guid inputNodeId, Dictionary<DynamoNodeType, object> paramValues = null) : base(inputNodeId, ids, paramValues)
        {
            ScriptName = name;
        }

        const string ResourcePath = "Autodesk.AnalyticalAutomationTools.Resources";
        public string ScriptName { get; } = string.Empty;

        string GetContents()
        {
            string contents = string.Empty;
            Assembly assembly = Assembly.GetExecutingAssembly();
            if (assembly == null)
                return null;
            // Example: ScriptName "X.dyn" reads the resource
            // "Autodesk.AnalyticalAutomationTools.Resources.X.dyn".
            string resourcePath = $"{ResourcePath}.{ScriptName}";
            try
            {
                Stream stream = assembly.GetManifestResourceStream(resourcePath);
                // A missing resource or a read exception leaves contents as the empty string; null
                // is returned only when no executing assembly is found.
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        contents = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
            }
            return contents;
        }

        public override GraphTarget GetGraphTarget()
        {
            string contents = GetContents();
            // Empty contents give no target.
            if (contents.Any())
                return new JsonGraphTarget { Contents = contents, ForceReopen = true };
            return null;
        }

        public override void LoadScript(Document doc)
        {
            string contents = GetContents();
            if (contents.Any())
            {
                try
                {
                    // Opening errors are swallowed, so a failed load gives the caller no signal.
                    DynamoScriptPlayer.Instance.OpenFileFromJson(doc, contents, true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
