/// <summary>
/// A range setting (fog, depth, alpha, colour, normal, clip, shadow) of a render-settings record.
/// Each record starts with a new, empty one; the readers keep no values in it yet.
/// </summary>
internal sealed class RangeBlock
{
}
