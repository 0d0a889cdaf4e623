/*
 * Builds the parameter and parameter-source lists that the numbering UI offers for a set of Revit
 * categories, and decides which parameter is listed under which source.
 * ParameterInfo.GetAllFromCategories asks NumberingSchema for each category's parameters and
 * merges repeats by ParameterId plus NumberingParameterType, recording the categories where each
 * one occurs. ParametersSource.GetParametersSourcesFromCategories then turns those entries into
 * sources: intersection, union, one per category, and one per non-native parameter type.
 * AvailableParameter reads the category sets back to filter the list for a chosen source.
 * Utilities removes repeated numbering info for references and marks reinforcement categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.NumberingUI.GUI;

namespace Autodesk.NumberingUI
{
  /// <summary>
  /// Uses the same two fields as Extension.Equal for both equality and hashing, so any two
  /// parameters it calls equal also share a hash code.
  /// </summary>
  internal class NumberingParameterEqualityComparer : IEqualityComparer<NumberingParameter>
  {
    public bool Equals(NumberingParameter x, NumberingParameter y)
    {
      return NumberingUI.Extension.Equal(x, y);
    }

    public int GetHashCode(NumberingParameter obj)
    {
      return (obj.ParameterId, obj.NumberingParameterType).GetHashCode();
    }
  }

  internal static class Extension
  {
    public static ElementId ToElementId(this BuiltInCategory @this)
    {
      return new ElementId((long)@this);
    }

    public static ElementId ToElementId(this BuiltInParameter @this)
    {
      return new ElementId((long)@this);
    }

    /// <summary>
    /// Two nulls are equal and one null is not; otherwise both the id and the type must match, so
    /// the same parameter id with type Native and with type Analytical counts as two parameters.
    /// </summary>
    public static bool Equal(this NumberingParameter @this, NumberingParameter other)
    {
      if(@this is null && other is null)
        return true;

      if(@this is null)
        return false;

      if(other is null)
        return false;

      return @this.ParameterId == other.ParameterId && @this.NumberingParameterType == other.NumberingParameterType;
    }

    /// <summary>
    /// The display text is the resource prefix for the parameter type followed by the definition
    /// name; when no definition is found, the name part is empty and only the prefix remains.
    /// </summary>
    public static string ParameterToString(this NumberingParameter @this, Document doc)
    {
      string additionalName = string.Empty;

      InternalDefinition idef = InternalDefinition.GetParamDef(doc, @this.ParameterId);
      if(idef is not null)
      {
        additionalName = idef.Name;
        // When the definition has no name, the enum name of the matching BuiltInParameter is used
        // instead, but only if the id value is a defined enum member.
        if(string.IsNullOrEmpty(additionalName))
        {
          // The IsDefined check is made on the id value converted to BuiltInParameter.
          if(Enum.IsDefined(typeof(BuiltInParameter), (BuiltInParameter)@this.ParameterId.Value))
            additionalName = Enum.GetName(typeof(BuiltInParameter), @this.ParameterId.Value);
        }
      }

      switch(@this.NumberingParameterType)
      {
        case NumberingParameterType.Native:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_Native + additionalName;
        case NumberingParameterType.Analytical:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_Analytical + additionalName;
        case NumberingParameterType.FromRoom:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_FromRoom + additionalName;
        case NumberingParameterType.MemberForces:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_MemberForces + additionalName;
        case NumberingParameterType.Physical:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_Physical + additionalName;
        case NumberingParameterType.StructuralSection:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_StructuralSection + additionalName;
        case NumberingParameterType.ToRoom:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_ToRoom + additionalName;
        case NumberingParameterType.StructuralMaterial:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_StructuralMaterial + additionalName;
        case NumberingParameterType.Room:
          return global::NumberingUI.Properties.Resource1.NumberingParameterType_Room + additionalName;
      }

      // Reached only for a type with no case above, and then the text is the bare name with no
      // prefix.
      return additionalName;
    }
  }

  /// <summary>
  /// One entry per distinct parameter; GetAllFromCategories keeps adding to
  /// CategoriesWhereAvailable after construction, because the set itself stays mutable.
  /// </summary>
  public class ParameterInfo
  {
    internal NumberingParameter Parameter { get; private set; }

    /// <summary>
    /// Categories where the parameter is available.
    /// </summary>
    public HashSet<ElementId> CategoriesWhereAvailable { get; private set; }

    /// <summary>
    /// Parameter name to show to the user.
    /// </summary>
    public string Name { get; private set; }

    internal ParameterInfo(NumberingParameter param, HashSet<ElementId> categoriesWhereAvailable, string name)
    {
      Parameter = param;
      CategoriesWhereAvailable = categoriesWhereAvailable;
      Name = name;
    }

    /// <summary>
    /// For categories A and B, where parameter P is returned for both and Q only for B, the result
    /// holds P with {A, B} and Q with {B}. The numbering, number-type and caller-supplied
    /// parameters are then appended last, each given every input category, so they count as common
    /// to all.
    /// </summary>
    public static IEnumerable<ParameterInfo> GetAllFromCategories(Document document, IEnumerable<BuiltInCategory> categoryIds, ElementId numberingParameterId, bool addAdditionalParameters = true)
    {
      List<ParameterInfo> resultDescriptors = new();

      NumberingParameter internalLabelDescriptor = new(BuiltInParameter.STRUCTURAL_NUMBERING_PARAM_ID.ToElementId(), NumberingParameterType.Native);
      NumberingParameter numberType = new(BuiltInParameter.STRUCTURAL_NUMBERTYPE_PARAM_ID.ToElementId(), NumberingParameterType.Native);
      // Built even when numberingParameterId is InvalidElementId, but only added to the result
      // when the id is valid.
      NumberingParameter numberingParameterTest = new(numberingParameterId, NumberingParameterType.Native);
      ParameterInfo internalCountInfo = new(internalLabelDescriptor, new HashSet<ElementId>(), internalLabelDescriptor.ParameterToString(document));
      ParameterInfo typeInfo = new(numberType, new HashSet<ElementId>(), numberType.ParameterToString(document));
      ParameterInfo test = new(numberingParameterTest, new HashSet<ElementId>(), numberingParameterTest.ParameterToString(document));

      foreach(BuiltInCategory id in categoryIds)
      {
        var currentParameters = NumberingSchema.GetAvailableParameters(id.ToElementId(), document);
        foreach(NumberingParameter parameter in currentParameters)
        {
          // A linear search using Equal, so a parameter already seen under another category gains
          // that category instead of a new entry.
          int index = resultDescriptors.FindIndex(param => param.Parameter.Equal(parameter));
          if(index != -1)
            resultDescriptors[index].CategoriesWhereAvailable.Add(id.ToElementId());
          else
            resultDescriptors.Add(new(parameter, new() { id.ToElementId() }, parameter.ParameterToString(document)));
        }

        // The following parameters should be available with any element category
        internalCountInfo.CategoriesWhereAvailable.Add(id.ToElementId());
        typeInfo.CategoriesWhereAvailable.Add(id.ToElementId());
        test.CategoriesWhereAvailable.Add(id.ToElementId());
      }

      // Filter 'Internal Label' parameter
      if(!addAdditionalParameters)
        return resultDescriptors;

      // These extra entries always come after every schema-found entry.
      resultDescriptors.Add(internalCountInfo);
      resultDescriptors.Add(typeInfo);
      if(numberingParameterId != ElementId.InvalidElementId)
        resultDescriptors.Add(test);

      return resultDescriptors;
    }
  }

  /// <summary>
  /// A named filter over the parameter list: a single category, the intersection or union of the
  /// target categories, or one non-native parameter type.
  /// </summary>
  public class ParametersSource
  {
    /// <summary>
    /// None stands for native parameters and is never the type of a source built in this class.
    /// </summary>
    enum SourceTypes
    {
      None,
      FromOneCategory,
      FromCategoriesUnion,
      FromCategoriesIntersection,
      Analytical,
      MemberForces,
      FromRoom,
      ToRoom,
      Physical,
      StructuralSection,
      StructuralMaterial,
      Room,
    }

    private readonly SourceTypes SourceType;
    /// <summary>
    /// Read only by the intersection check in AvailableParameter, where it is compared with the
    /// size of a parameter's category set.
    /// </summary>
    private readonly int TotalNumberOfCategories;

    /// <summary>
    /// Name of source to show to the user.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Native maps to None, so native parameters never produce a type-specific source; unlisted
    /// values also fall back to None.
    /// </summary>
    private static SourceTypes NumberingParameterTypeToSourceType(NumberingParameterType numberingParameterType)
    {
      switch(numberingParameterType)
      {
        case NumberingParameterType.Analytical:
          return SourceTypes.Analytical;
        case NumberingParameterType.FromRoom:
          return SourceTypes.FromRoom;
        case NumberingParameterType.MemberForces:
          return SourceTypes.MemberForces;
        case NumberingParameterType.Native:
          return SourceTypes.None;
        case NumberingParameterType.Physical:
          return SourceTypes.Physical;
        case NumberingParameterType.StructuralSection:
          return SourceTypes.StructuralSection;
        case NumberingParameterType.ToRoom:
          return SourceTypes.ToRoom;
        case NumberingParameterType.Room:
          return SourceTypes.Room;
        case NumberingParameterType.StructuralMaterial:
          return SourceTypes.StructuralMaterial;
      }

      return SourceTypes.None;
    }

    /// <summary>
    /// The category, union and intersection kinds have no entry here and get an empty string; their
    /// names are passed in by the callers.
    /// </summary>
    private static string SourceTypeToString(SourceTypes sourceTypes)
    {
      switch(sourceTypes)
      {
        case SourceTypes.Analytical:
          return global::NumberingUI.Properties.Resource1.Analytical;
        case SourceTypes.FromRoom:
          return global::NumberingUI.Properties.Resource1.FromRoom;
        case SourceTypes.MemberForces:
          return global::NumberingUI.Properties.Resource1.MemberForces;
        case SourceTypes.Physical:
          return global::NumberingUI.Properties.Resource1.Physical;
        case SourceTypes.StructuralSection:
          return global::NumberingUI.Properties.Resource1.StructuralSection;
        case SourceTypes.ToRoom:
          return global::NumberingUI.Properties.Resource1.ToRoom;
        case SourceTypes.Room:
          return global::NumberingUI.Properties.Resource1.Room;
        case SourceTypes.StructuralMaterial:
          return global::NumberingUI.Properties.Resource1.StructuralMaterial;
      }
      return "";
    }

    /// <summary>
    /// Stays InvalidElementId for every source not built from a single category, so the final
    /// Contains check in AvailableParameter fails for them.
    /// </summary>
    private readonly ElementId CategoryId = ElementId.InvalidElementId;

    /// <summary>
    /// Source constructor from a specific category.
    /// </summary>
    /// <param name="category">The category id of the source.</param>
    /// <param name="name">Name that will be displayed to the user.</param>
    public ParametersSource(ElementId category, string name)
    {
      CategoryId = category;

      SourceType = SourceTypes.FromOneCategory;
      Name = name;
      TotalNumberOfCategories = 1;
    }

    /// <summary>
    /// Source constructor from a special source type.
    /// </summary>
    /// <param name="name">Name that will be displayed to the user.</param>
    /// <param name="sourceTypes">Source type.</param>
    private ParametersSource(string name, SourceTypes sourceTypes)
    {
      SourceType = sourceTypes;
      Name = name;
      TotalNumberOfCategories = 1;
    }

    private ParametersSource(string name, bool allCategories, int totalNumberOfCategories)
    {
      Name = name;
      // true selects the union and false the intersection.
      SourceType = allCategories ? SourceTypes.FromCategoriesUnion : SourceTypes.FromCategoriesIntersection;
      TotalNumberOfCategories = totalNumberOfCategories;
    }

    /// <summary>
    /// The result order is intersection, union, one per category, then the special sources. For
    /// walls and rebar with some Analytical parameters this gives Common, All, Walls, Rebar,
    /// Analytical.
    /// </summary>
    internal static IEnumerable<ParametersSource> GetParametersSourcesFromCategories(Document document, IEnumerable<BuiltInCategory> categoryIds, IEnumerable<ParameterInfo> parameters)
    {
      // Check if there are parameters that come from other sources than categories and cache all its sources found
      List<ParametersSource> specialSources = new();
      foreach(ParameterInfo param in parameters)
      {
        SourceTypes type = NumberingParameterTypeToSourceType(param.Parameter.NumberingParameterType);
        // Only the first parameter of each type creates a source, so each special type appears
        // once.
        if(type != SourceTypes.None && specialSources.FindIndex(ps => ps.SourceType == type) == -1)
          specialSources.Add(new ParametersSource(SourceTypeToString(type), type));
      }

      List<ParametersSource> resultSources = new();

      // If there are more than one category, add special sources that are the intersection and union of all present
      int numberOfCategories = categoryIds.Count();
      // A single category with no special sources gets no intersection or union entries, only its
      // own source.
      if(numberOfCategories > 1 || specialSources.Count > 0)
      {
        resultSources.Add(new ParametersSource(global::NumberingUI.Properties.Resource1.CommonToAllTargetCategories, false, numberOfCategories));
        // The union count includes the special sources, but AvailableParameter never reads it for
        // a union, which accepts everything first.
        resultSources.Add(new ParametersSource(global::NumberingUI.Properties.Resource1.FromAllCategories, true, numberOfCategories + specialSources.Count));
      }

      foreach(BuiltInCategory id in categoryIds)
      {
        Category cat;
        // A category the document does not know makes the indexer throw; it is skipped and gets no
        // source, yet it still counts in numberOfCategories.
        try
        {
          cat = document.Settings.Categories[id];
        }
        catch(System.Exception)
        {
          // Ignore this category.
          continue;
        }
        resultSources.Add(new ParametersSource(new ElementId(id), cat.Name));
      }

      resultSources.AddRange(specialSources);
      return resultSources;
    }

    /// <summary>
    /// The order of checks matters: union first, then the parameter's own type source, then
    /// rejection of non-native parameters elsewhere, then the intersection test, then
    /// single-category membership.
    /// </summary>
    internal bool AvailableParameter(ParameterInfo parameterInfo)
    {
      if(SourceType == SourceTypes.FromCategoriesUnion)
        return true; // All parameters are available in this source

      SourceTypes newSourceType = NumberingParameterTypeToSourceType(parameterInfo.Parameter.NumberingParameterType);
      if(SourceType == newSourceType)
        return true; // Parameter in from its parameter source

      if(parameterInfo.Parameter.NumberingParameterType != NumberingParameterType.Native)
        return false; // If a parameter is style it's not directly native type in the document, only available in its source.

      // With two target categories, a native parameter available in {A, B} has count 2 and passes;
      // one available only in {A} falls through to Contains, which fails for the intersection
      // source.
      if(SourceType == SourceTypes.FromCategoriesIntersection && parameterInfo.CategoriesWhereAvailable.Count == TotalNumberOfCategories)
        return true; // Parameter available in all categories.

      return parameterInfo.CategoriesWhereAvailable.Contains(CategoryId); // Parameter is available in the union of all categories or only in the current one
    }
  }

  static class Utilities
  {
    /// <summary>
    /// Keeps the first info for each combination of parameter id, partition name and schema id, and
    /// preserves the order in which NumberingSchema returned them.
    /// </summary>
    public static IList<NumberedReferenceInfo> GetFilteredReferencesInfos(Document document, IList<Reference> references)
    {
      List<NumberedReferenceInfo> result = new();
      foreach(var reference in NumberingSchema.GetNumberingInfoForReferences(document, references))
      {
        int index = result.FindIndex(r => r.NumberingParameterId == reference.NumberingParameterId &&
                                    r.PartitionName == reference.PartitionName &&
                                    r.NumberingSchemaId == reference.NumberingSchemaId);

        if(index == -1)
          result.Add(reference);
      }

      return result;
    }

    /// <summary>
    /// Only rebar, coupler and fabric reinforcement get an entry, always true; other categories are
    /// absent rather than false, so callers must check for the key.
    /// </summary>
    static public Dictionary<BuiltInCategory, bool> HasBuiltInDescriptors(IList<BuiltInCategory> categoryIds)
    {
      Dictionary<BuiltInCategory, bool> result = new();
      foreach(var id in categoryIds)
      {
        switch(id)
        {
          case BuiltInCategory.OST_Rebar:
          case BuiltInCategory.OST_Coupler:
          case BuiltInCategory.OST_FabricReinforcement:
            result[id] = true;
            break;
        }
      }
      return result;
    }
  }
}
