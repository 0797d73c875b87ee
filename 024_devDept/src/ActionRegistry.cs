/*
 * Exposes one static Command whose handler combines character outlines on a CharStringCanvas. The
 * handler reads two code indices from the bottom of the canvas stack and maps them to character
 * names through EncodingRegistry. It then adds the first character's paths to the canvas. Two
 * capability flags and two priority constants are published as fixed values.
 */
using System.Collections.Generic;


internal static class ActionRegistry
{
    public static readonly byte DefaultPriority = 12;

    public static readonly byte? OptionalPriority = 6;

    private static readonly bool layerSupport = true;

    private static readonly bool groupSupport = true;

    private static readonly Command command = new Command(StringTable.GetString(873876826), ExecuteCommand);

    public static bool HasLayerSupport()
    {
        return layerSupport;
    }

    public static bool HasGroupSupport()
    {
        return groupSupport;
    }

    public static Command GetCommand()
    {
        return command;
    }

    public static void ExecuteCommand(CharStringCanvas canvas)
    {
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        canvas.GetStack().PopBottom();
        // The three earlier bottom pops discard the leading operands, so the fourth and fifth
        // bottom values become the two indices.
        int firstIndex = (int)canvas.GetStack().PopBottom();
        int secondIndex = (int)canvas.GetStack().PopBottom();
        string firstName = EncodingRegistry.GetInstance().GetIdToName()[firstIndex];
        string secondName = EncodingRegistry.GetInstance().GetIdToName()[secondIndex];
        IReadOnlyList<VectorPath> paths = canvas.GetCharacter(firstName);
        canvas.GetCharacter(secondName);
        canvas.AddPaths(paths);
        // The stack is emptied afterwards so no operands carry over into the next command.
        canvas.GetStack().Clear();
    }
}
