/// <summary>
/// Mirrors Direct3D 11 enums with matching integer values, so casting to the native constants keeps
/// their meaning; BlendOption skips 12 and 13.
/// </summary>
internal enum BlendOption
{
    Zero = 1,
    One = 2,
    SourceColor = 3,
    InverseSourceColor = 4,
    SourceAlpha = 5,
    InverseSourceAlpha = 6,
    DestinationAlpha = 7,
    InverseDestinationAlpha = 8,
    DestinationColor = 9,
    InverseDestinationColor = 10,
    SourceAlphaSaturate = 11,
    BlendFactor = 14,
    InverseBlendFactor = 15,
    SecondarySourceColor = 16,
    InverseSecondarySourceColor = 17,
    SecondarySourceAlpha = 18,
    InverseSecondarySourceAlpha = 19,
}

internal enum InputClassification
{
    PerVertexData = 0,
    /// <summary>
    /// Makes an input element advance once per instance, not per vertex.
    /// </summary>
    PerInstanceData = 1,
}

internal enum ScalingMode
{
    AdaptiveFiltering = 0,
}

internal enum ResourceDimension
{
    Unknown = 0,
    Buffer = 1,
    Texture1D = 2,
    Texture2D = 3,
    Texture3D = 4,
}
