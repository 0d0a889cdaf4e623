namespace LaunchFormIt
{
    /// <summary>A point of a message to FormIt.</summary>
    public class Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>A direction of a message to FormIt.</summary>
    public class Vector3D : Point3D
    {
        public Vector3D(double x, double y, double z) : base(x, y, z) { }
    }

    /// <summary>The host's camera moved: where the eye is, where it looks, which way is up.</summary>
    public class MessageCameraChanged
    {
        public MessageCameraChanged(Point3D eye, Vector3D forward, Vector3D up)
        {
            Eye = eye;
            Forward = forward;
            Up = up;
        }

        public string Type => "CameraChanged";
        public Point3D Eye { get; }
        public Vector3D Forward { get; }
        public Vector3D Up { get; }
    }

    /// <summary>The host's document has a new name.</summary>
    public class MessageDocumentNameChanged
    {
        public MessageDocumentNameChanged(string name)
        {
            Name = name;
        }

        public string Type => "DocumentNameChanged";
        public string Name { get; }
    }

    /// <summary>The host's project stands at a new place.</summary>
    public class MessageSetLocation
    {
        public MessageSetLocation(string placeName, double latitude, double longitude)
        {
            PlaceName = placeName;
            Latitude = latitude;
            Longitude = longitude;
        }

        public string Type => "SetLocation";
        public string PlaceName { get; }
        public double Latitude { get; }
        public double Longitude { get; }
    }
}
