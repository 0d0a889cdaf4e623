using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.DB.Macros;
using System.Collections.ObjectModel;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel;

/// <summary>
/// A node of the macro tree: a module, or a macro under its module.
/// </summary>
public abstract class MacroItemViewModel : ViewModelBase
{
    protected Application _application;
    private string _text;

    /// <summary>
    /// The node's name: the module's or the macro's.
    /// </summary>
    public string Text
    {
        get => _text;
        set => SetProperty(ref _text, value);
    }

    public MacroItemViewModel Parent { get; protected set; }

    public ObservableCollection<MacroItemViewModel> Children { get; } = new ObservableCollection<MacroItemViewModel>();

    /// <summary>
    /// The module of the node, looked up again on each read; null when it is gone.
    /// </summary>
    internal abstract MacroModule MacroModule { get; }

    /// <summary>
    /// Opens the node's module in the code editor.
    /// </summary>
    internal void Edit() => MacroModule.Edit();
}
