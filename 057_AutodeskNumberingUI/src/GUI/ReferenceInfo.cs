/*
 * Holds a template, partition, parameter name, schema element id and Revit reference.
 */
using Autodesk.Revit.DB;

namespace Autodesk.NumberingUI.GUI;

public class ReferenceInfo
{
	public string Template { get; set; }

	public string Partition { get; set; }

	public string ParameterName { get; set; }

	public ElementId SchemaId { get; set; }

	public Reference Reference { get; set; }
}
