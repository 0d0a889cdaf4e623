using System.Windows;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Controller
{
  /// <summary>
  /// A multivalue converter
  /// that returns a one based index for ViewEntity
  /// within a list of ViewEntitys, 
  /// ignoring those whose property named by the converter parameter is not true.
  /// </summary>
  public class IndexOfViewEntityConverter : IndexOfConverter<ViewEntity>
  {
  }
}
