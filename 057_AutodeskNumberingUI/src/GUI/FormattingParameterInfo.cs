/*
 * Holds one parameter entry of a formatting layout: the wrapped ParameterInfo plus editable
 * separator, prefix, suffix, sample value and a removable flag. A new entry starts with empty
 * texts, is removable, and uses the parameter's display name as its sample value.
 */
using Autodesk.NumberingUI.GUI;
using Autodesk.Revit.DB;

namespace Autodesk.NumberingUI.GUI
{
  public class FormattingParameterInfo
  {
    public ParameterInfo Parameter { get; private set; }
    public string Separator { get; set; }
    // Contains the prefix text of the current parameter
    public string ParameterPrefix { get; set; }
    public string SampleValue { get; set; }
    public string ParameterSuffix { get; set; }
    public bool IsRemovable { get; set; }

    public FormattingParameterInfo(ParameterInfo paramInfo)
    {
      Parameter = paramInfo;
      Separator = "";
      ParameterPrefix = "";
      ParameterSuffix = "";
      IsRemovable = true;
      SampleValue = Parameter.Name;
    }

    /// <summary>
    /// Compares every editable field, then the wrapped parameter's identity (ParameterId and
    /// NumberingParameterType, through Equal). The ParameterInfo name and category set are not
    /// compared.
    /// </summary>
    public bool IsEqual(FormattingParameterInfo other)
    {
      if(Separator != other.Separator) return false;
      if(ParameterPrefix != other.ParameterPrefix) return false;
      if(SampleValue != other.SampleValue) return false;
      if(ParameterSuffix != other.ParameterSuffix) return false;
      if(IsRemovable != other.IsRemovable) return false;
      if(!Parameter.Parameter.Equal(other.Parameter.Parameter)) return false;

      return true;
    }
  }
}
