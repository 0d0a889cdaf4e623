/*
 * Contract for the view model that edits partitions: a bindable partition collection with load and
 * save, plus search, digit-count and gap-closing settings.
 */
using Autodesk.Revit.WPFFramework;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace BIM.Numbering.UI.Partitioning
{
  public interface IReinfPartitionsViewModel : IViewModel
  {
    ObservableCollection<ReinforcementPartition> Partitions { get; }
    void Load();
    bool Save();

    int NewMinimumNumberOfDigits { get; set; }
    string SearchFilter { get; set; }
    bool HasGaps { get; }
    bool? IsClosingAllGaps { get; set; }

    ICommand ClearSearchStringCommand { get; }
  }
}
