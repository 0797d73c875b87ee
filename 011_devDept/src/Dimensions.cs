using System.Collections.Generic;

internal sealed class Dimensions {
    public Dimensions(int version, int size) {
    }
    public static Dimensions ReadDimensions(ParameterBlock block) {
        ByteBuffer buffer = block.GetSource();
        int version = buffer.ReadAlignedShort();
        // Only versions 1 and 2 are accepted, and the size is read only after this check.
        if (version != 1 && version != 2) {
            throw new System.ArgumentException(StringResources.GetString(923153188) + version.ToString());
        }
        int size = buffer.ReadAlignedInt();
        return new Dimensions(version, size);
    }
}
