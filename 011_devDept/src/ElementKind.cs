/// <summary>
/// The JT int-coding predictor a decoded int list was written with: how each value is rebuilt from
/// its residual and the values before it (see ChannelDecoder). The numbers are the format's own.
/// The named aliases are the names the readers use for the list they read.
/// </summary>
internal enum ElementKind
{
    Lag1 = 0,
    Lag2 = 1,
    Stride1 = 2,
    Stride2 = 3,
    StripIndex = 4,
    Ramp = 5,
    Xor1 = 6,
    Xor2 = 7,
    Null = 8,

    // Quantized code lists (coordinates, normals, colours, texture coordinates) and counts.
    Default = Lag1,
    Integer = Lag1,
    Value = Lag1,
    TYPE_INT32 = Lag1,
    TriangleList = Lag1,
    Byte = Lag1,
    yng = Lag1,
    // Primitive list offsets grow steadily; vertex data indices run along triangle strips.
    Index = Stride1,
    Indices = StripIndex,
    // Raw bit patterns (packed words, the high and low halves of lossless floats, read under the
    // same name as the normal codes beside them) and the topology coder's symbols, whose own
    // contexts model the values, are not predicted.
    Packed = Null,
    Int32 = Null
}
