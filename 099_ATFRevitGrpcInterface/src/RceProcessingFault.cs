/*
 * Data object carrying a text message that describes a processing failure.
 */
namespace ATFRevitGrpcInterface
{
    public sealed class RceProcessingFault
    {
        public string Message { get; set; }
    }
}
