namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>What a rendering makes of its camera: a still image, or a still and a solar study.</summary>
    internal enum RenderingType
    {
        Still,
        StillAndSolar,
    }
}
