/// <summary>
/// The kind of a shading, numbered as the shading dictionary's type entry (1 to 7).
/// </summary>
internal enum ShadingKind
{
    FunctionBased = 1,
    Axial = 2,
    Radial = 3,
    FreeFormGouraud = 4,
    LatticeFormGouraud = 5,
    CoonsPatch = 6,
    TensorProductPatch = 7
}
