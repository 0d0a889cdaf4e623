namespace Autodesk.NumberingUI.GUI
{
    /// <summary>
    /// A dialog that can ask its command to open it again once it has closed, e.g. when the selection it shows is gone.
    /// </summary>
    public interface IDialog
    {
        bool ShouldBeRestarted { get; set; }
    }
}
