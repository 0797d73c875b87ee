/// <summary>
/// The operation ContourBoolean.Combine runs on two outlines. The values are those its callers
/// cast (0 to 4), in the order Combine's switch lists them.
/// </summary>
internal enum OperationKind
{
    Union,
    Difference,
    Intersection,
    Xor,
    Split
}
