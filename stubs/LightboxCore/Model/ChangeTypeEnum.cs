// Stand-in for the viewer core library: how an object changed between two versions of a model.
namespace LightboxCore.Model
{
    public enum ChangeTypeEnum
    {
        ADD,
        MODIFY,
        DELETE,
    }
}
