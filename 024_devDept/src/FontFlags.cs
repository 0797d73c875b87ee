/// <summary>
/// Holds fixed defaults (level 10, no optional level, tracing and profiling off) and one Command
/// named "Use Heartbeat" that is bound to ProcessLayers.
/// </summary>
internal static class FontFlags {
    public static readonly byte defaultLevel = 10;
    public static readonly System.Nullable<byte> optionalLevel = default(System.Nullable<byte>);
    private static readonly bool tracingFlag = false;
    private static readonly bool profilingFlag = false;
    private static readonly Command command = new Command("Use Heartbeat", ProcessLayers);
    public static bool GetTracingFlag() {
        return tracingFlag;
    }
    public static bool GetProfilingFlag() {
        return profilingFlag;
    }
    public static Command GetActionRegistry() {
        return command;
    }
    public static void ProcessLayers(CharStringCanvas canvas) {
        // The stack's top, truncated to int, picks the subroutine. Its entries then run in order:
        // numbers are pushed onto the same stack and commands run against the same canvas.
        int index = (int)canvas.GetStack().PopTop();
        foreach (Either<double, Command> entry in canvas.GetSubroutines()[index].GetCommands()) {
            double value;
            if (entry.TryGetFirst(out value))
                canvas.GetStack().Push(value);
            else {
                Command next;
                if (entry.TryGetSecond(out next))
                    next.Run(canvas);
            }
        }
    }
}
