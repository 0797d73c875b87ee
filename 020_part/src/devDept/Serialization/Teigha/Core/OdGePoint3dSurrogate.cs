namespace devDept.Serialization.Teigha.Core
{
    /// <summary>
    /// Serializable form of a toolkit 3D point: its three coordinates.
    /// </summary>
    internal sealed class OdGePoint3dSurrogate
    {
        public OdGePoint3dSurrogate(global::Teigha.Core.OdGePoint3d value)
        {
            X = value.x;
            Y = value.y;
            Z = value.z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
