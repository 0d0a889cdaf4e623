// Stand-in for the viewer core library: an object as the change hierarchy shows it: its name and, for a changed
// object, its change (null for the objects above it).
namespace LightboxCore.Model
{
    public class ChangeInfoPresentation
    {
        public string ObjectName { get; set; }
        public ChangeInfo Change { get; set; }
    }
}
