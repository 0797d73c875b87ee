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
    /// <summary>
    /// Walks the entries of the item picked by the current index: numeric entries are passed to the
    /// same state object, and command entries run against this canvas.
    /// </summary>
    public static void ProcessLayers(Canvas canvas) {
        int index = (int)canvas.xwl().xur();
        foreach (Either<double, Command> entry in canvas.xvw()[index].xps()) {
            double value;
            if (entry.__n17f8cf50b248743dac111e29(out value))
                canvas.xwl().xut(value);
            else {
                Command next;
                if (entry.__neb8a92b3b2ba856aee0f1d54(out next))
                    next.xdb(canvas);
            }
        }
    }
}
