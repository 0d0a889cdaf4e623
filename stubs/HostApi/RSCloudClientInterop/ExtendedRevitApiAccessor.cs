// Stand-in for the host's API: the accessor through which the host's cloud client interop layer resolves the
// extended API services; an add-in installs it once the application is initialized.
namespace RSCloudClientInterop
{
    public abstract class ExtendedRevitApiAccessor
    {
        public static ExtendedRevitApiAccessor Instance { get; set; }
    }
}
