// Stand-in for the host's API: a loaded family; its structural section shape is kept in its parameter StructuralSectionShape.
using System;
using Autodesk.Revit.DB.Structure.StructuralSections;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        public Family(Document document) : base(document)
        {
        }

        /// <summary>Whether families can be loaded into the document: not into a read-only one.</summary>
        public static bool CanLoadFamilies(Document document) => !document.IsReadOnly;

        public StructuralSectionShape StructuralSectionShape
        {
            get => Enum.TryParse(LookupParameter(nameof(StructuralSectionShape))?.AsString(), out StructuralSectionShape shape) ? shape : StructuralSectionShape.Other;
            set => ParameterValues[nameof(StructuralSectionShape)] = value.ToString();
        }

        public Autodesk.Revit.DB.Structure.StructuralMaterialType StructuralMaterialType
        {
            get => Enum.TryParse(LookupParameter(nameof(StructuralMaterialType))?.AsString(), out Autodesk.Revit.DB.Structure.StructuralMaterialType type) ? type : Autodesk.Revit.DB.Structure.StructuralMaterialType.Undefined;
            set => ParameterValues[nameof(StructuralMaterialType)] = value.ToString();
        }
    }
}
