using Autodesk.ExtractorUtility;

namespace ExtractorToolkitInterop
{
    /// <summary>
    /// Provides storage for extracted camera information
    /// </summary>
    public class CameraInformation
    {
        /// <summary>
        /// The four vectors are structs, so assigning them copies their values.
        /// </summary>
        public Float3 CameraTarget;
        public Float3 CameraPosition;
        public Float3 UpDirection;
        public Float3 ForwardDirection;

        public float TargetDistance;
        public float FOV;
        public float AspectRatio;

        public float OrthoHeight;
        public bool IsPerspective;

        /**
         * Copy the value from this CameraInformation instance to the target CameraInformation instance.
         * @param other - target CameraInformation instance, which the value will be copied to
         */
        public void CopyValuesTo(CameraInformation other)
        {
            other.CameraTarget = this.CameraTarget;
            other.CameraPosition = this.CameraPosition;
            other.UpDirection = this.UpDirection;
            other.ForwardDirection = this.ForwardDirection;
            other.TargetDistance = this.TargetDistance;
            other.FOV = this.FOV;
            other.AspectRatio = this.AspectRatio;
            other.OrthoHeight = this.OrthoHeight;
            other.IsPerspective = this.IsPerspective;
        }
    }
}
