// Stand-in for the host's UI framework: what the host keeps on one of its ribbon buttons (in the button's Tag).
namespace UIFramework
{
    public class ControlHelperExtension
    {
        /// <summary>Whether the button is hidden while it is disabled.</summary>
        public bool HideIfDisabled { get; set; } = true;
    }
}
