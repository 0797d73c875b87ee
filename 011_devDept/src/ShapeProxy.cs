internal sealed class ShapeProxy : GraphNode
{
    private Block2 block;

    private int dimensionMode;

    private float tolerance;

    private long userData;

    public ShapeProxy(Block2 p, int representsSingleValue, float tolerance, long userData)
    {
        this.block = p;
        this.dimensionMode = representsSingleValue;
        this.tolerance = tolerance;
        this.userData = userData;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override int Count()
    {
        return this.block.Count();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override int[] GetShape()
    {
        return this.block.Indices();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override int[] GetStrides()
    {
        return this.block.Offsets();
    }

    public override GraphNode CloneWith(GraphNode storage)
    {
        // The copy gets a cloned block, and each child is cloned recursively with the new node as
        // its parent.
        var newStruct = new ShapeNode(this.block.Clone(), this.dimensionMode, this.tolerance, this.userData);
        newStruct.SetDependencies(this.GetDependencies());
        newStruct.SetMappings(this.GetMappings());
        newStruct.SetParent(storage);
        foreach (var bufStruct2 in this.GetChildren())
        {
            newStruct.AddChild(bufStruct2.CloneWith(newStruct));
        }
        return newStruct;
    }

    public static ShapeProxy ReadShape(ParameterBlock buf)
    {
        var version = buf.GetSource();
        var iisBuffStructBaseExt1 = Block2.Read(buf, true);
        int iallDimensionsEqual = -1;
        // The all-dimensions-equal field is present only at scale 9 or above, and valid values are
        // 0 to 2; at lower scales it stays -1.
        if (buf.GetScale() >= 9.0)
        {
            iallDimensionsEqual = version.ReadAlignedShort();
            if (iallDimensionsEqual < 0 || iallDimensionsEqual > 2)
            {
                throw new System.ArgumentException(StringResources.GetString(923153188) + iallDimensionsEqual.ToString());
            }
        }
        // The tolerance is always read, and it sits between the flag and the user data, so the
        // read order must match the stream.
        float ilinearTol = version.ReadAlignedFloat();
        long iuserData = -1L;
        // User data is read only at scale 9 or above and when the flag is not 1; otherwise it
        // stays -1.
        if (buf.GetScale() >= 9.0 && iallDimensionsEqual != 1)
        {
            iuserData = version.ReadAlignedLongLow();
        }
        return new ShapeProxy(iisBuffStructBaseExt1, iallDimensionsEqual, ilinearTol, iuserData);
    }
}
