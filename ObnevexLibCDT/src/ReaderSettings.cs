/*
 * One mutable static flag, true by default, shared across the assembly.
 */
namespace Obnevex.LibCDT;
internal static class ReaderSettings{
    public static bool IGNORE_ENDOFBOARD = true;
}
