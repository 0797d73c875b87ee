/*
 * Names which face of a board layer is meant: inner or outer.
 */
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT.Components
{
    public enum BoardLayerFace
    {
        Inner,
        Outer
    }
}
