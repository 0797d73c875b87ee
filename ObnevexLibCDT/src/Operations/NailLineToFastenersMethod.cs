/*
 * Lists the ways a nail line can be turned into fasteners.
 */
namespace Obnevex.LibCDT.Operations
{
    public enum NailLineToFastenersMethod
    {
        AddLastNailIfBigRest,
        DistributedBetweenSameCC,
        DistributedBetweenReducedCC,
    }
}
