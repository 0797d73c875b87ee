/*
 * Maps function IDs to types; ForFunction throws KeyNotFoundException for an unknown ID.
 */
namespace Obnevex.LibCDT;

public class FunctionIdDictionary : Dictionary<string, Type>
{
    public Type ForFunction(string functionID)
    {
        return this[functionID];
    }
}
