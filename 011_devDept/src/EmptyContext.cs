/*
 * A class with no members, so its instances hold no state.
 */
using devDept.Geometry;

internal sealed class EmptyContext
{
}
