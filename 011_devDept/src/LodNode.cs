/// <summary>
/// Range level-of-detail node: the level data (a Raster: group data, reserved floats and a
/// reserved int), then the range limits and the centre point. The importer follows only its
/// first child.
/// </summary>
internal sealed class LodNode : GraphNode {
    private Raster level;
    private float[] rangeLimits;
    private float[] center;
    public LodNode(Raster level, float[] rangeLimits, float[] center) {
        this.level = level;
        this.rangeLimits = rangeLimits;
        this.center = center;
    }
    public override int Count() {
        return level.GetKind();
    }
    public override int[] GetShape() {
        return level.GetVertices();
    }
    public override int[] GetStrides() {
        return level.GetFaces();
    }
    public override GraphNode CloneWith(GraphNode newParent) {
        LodNode copy = new LodNode(level.Copy(), Codec.Copy(rangeLimits), Codec.Copy(center));
        copy.SetDependencies(GetDependencies());
        copy.SetMappings(GetMappings());
        copy.SetParent(newParent);
        foreach (GraphNode child in GetChildren()) {
            copy.AddChild(child.CloneWith(copy));
        }
        return copy;
    }
    public static LodNode Read(ParameterBlock source) {
        ByteBuffer buffer = source.GetSource();
        // Arguments are evaluated left to right: level data, range limits, centre, as in the stream.
        return new LodNode(Raster.Read(source), buffer.ReadFloatArray(), buffer.ReadFloat3());
    }
}
