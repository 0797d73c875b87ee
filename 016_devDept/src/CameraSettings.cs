/// <summary>
/// Holds seven camera settings as plain strings, each exposed through a get/set property over its
/// own private field. Nothing is parsed, checked or converted, so numeric and mode values stay
/// text, and every property is null until assigned.
/// </summary>
internal sealed class CameraSettings {
    private string target;

    /// <summary>
    /// Target is stored exactly as given; any reader must parse it itself.
    /// </summary>
    public string Target
    {
        get { return target; }
        set { target = value; }
    }

    private string distance;

    public string Distance
    {
        get { return distance; }
        set { distance = value; }
    }

    private string rotation;

    public string Rotation
    {
        get { return rotation; }
        set { rotation = value; }
    }

    private string projectionMode;

    public string ProjectionMode
    {
        get { return projectionMode; }
        set { projectionMode = value; }
    }

    private string focalLength;

    public string FocalLength
    {
        get { return focalLength; }
        set { focalLength = value; }
    }

    private string zoomFactor;

    public string ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = value; }
    }

    /// <summary>
    /// Stored verbatim like the others, with no range or number format enforced here.
    /// </summary>
    private string nearPlaneDistanceFactor;

    public string NearPlaneDistanceFactor
    {
        get { return nearPlaneDistanceFactor; }
        set { nearPlaneDistanceFactor = value; }
    }
}
