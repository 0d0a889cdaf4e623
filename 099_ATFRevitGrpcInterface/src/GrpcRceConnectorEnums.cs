namespace GrpcConnectors.Generated
{
    // The messages carry the interface's enums as their numbers; these name them as the broker and host use them.
    public sealed partial class ProgressStyleInOut
    {
        public ATFRevitGrpcInterface.ProgressStyle Value
        {
            get { return (ATFRevitGrpcInterface.ProgressStyle)Style; }
            set { Style = (int)value; }
        }
    }

    public sealed partial class CreateRvtFileArg
    {
        public ATFRevitGrpcInterface.DirectShapeCreationMode DirectShapeCreationMode
        {
            get { return (ATFRevitGrpcInterface.DirectShapeCreationMode)CreationMode; }
            set { CreationMode = (int)value; }
        }
    }

    public sealed partial class UpdateRvtFileArg
    {
        public ATFRevitGrpcInterface.DirectShapeCreationMode DirectShapeCreationMode
        {
            get { return (ATFRevitGrpcInterface.DirectShapeCreationMode)CreationMode; }
            set { CreationMode = (int)value; }
        }
    }
}
